/*
 * Collapses keyboard and gamepad state into one set of per-frame menu flags (four directions,
 * select, cancel) that a menu reads after calling Update once per frame. Constructed without pads,
 * Update polls the four static player gamepads plus the keyboard. Constructed with an array, it
 * polls only those pads and checks the keyboard alongside each. Directions repeat while held but
 * are throttled by a shared cooldown timestamp, whereas select and cancel fire only on the press
 * edge through ButtonClick and KeyClick. It also records which pad produced the first select of
 * the frame.
 */
using BrariRa.Matchmaking;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using System.Collections.Generic;
using System.Linq;

namespace BrariRa.Go
{
    public class MenuInputAll
    {
        // Controller thumbsticks must be moved 70% of the way to generate input.
        private const float MOVE_THREASHOLD = 0.7f;
        /// <summary>
        /// Minimum gap between direction repeats. A move at 1000 ms sets the next allowed move to
        /// 1150 ms, so a held stick steps roughly every 150 ms instead of every frame.
        /// </summary>
        private const double MOVE_COOL_DOWN_MS = 150;
        /// <summary>
        /// Game-time millisecond mark before which all four Move flags stay false; it starts at 0,
        /// so the first frame can move.
        /// </summary>
        private double nextMoveTime;

        /// <summary>
        /// Pads to poll; null selects the branch that reads Gamepad.PlayerOne through PlayerFour
        /// instead.
        /// </summary>
        Gamepad[] gamepads;
        /// <summary>
        /// Previous-call "key is up" state per key, read and rewritten by KeyClick. It is static,
        /// so every instance shares it, and a press consumed by one instance is not seen by
        /// another.
        /// </summary>
        static Dictionary<Keys, bool> wasUp = new Dictionary<Keys, bool>();

        /// <summary>
        /// Pad credited with this frame's select, or null when nothing was selected; reset at the
        /// start of every Update.
        /// </summary>
        public Gamepad firstPlayerToSelect;

        /// <summary>
        /// Per-frame outputs, overwritten by each Update; a menu should read them after Update in
        /// the same frame.
        /// </summary>
        public bool MoveUp;
        public bool MoveDown;
        public bool MoveLeft;
        public bool MoveRight;
        public bool Select;
        public bool Cancel;

        /// <summary>
        /// Polls the four fixed player pads.
        /// </summary>
        public MenuInputAll()
            : this(null)
        {
        }

        public MenuInputAll(Gamepad[] gamepads)
        {
            // Seeds the keys KeyClick reads so that their first press counts as a click; the
            // dictionary indexer read in KeyClick needs an entry for each key it is given.
            if (gamepads == null)
            {
                wasUp[Keys.Space] = true;
                wasUp[Keys.Enter] = true;
                wasUp[Keys.Escape] = true;

                this.gamepads = null;
                return;
            }

            this.gamepads = gamepads;
        }

        /// <summary>
        /// Call once per frame. canMove is computed before any flag, so every direction in this
        /// frame sees the same cooldown decision.
        /// </summary>
        public void Update(GameTime gameTime)
        {
            bool canMove = gameTime.TotalGameTime.TotalMilliseconds >= this.nextMoveTime;
            this.firstPlayerToSelect = null;

            // Fixed-pad path: each Move flag is first assigned from PlayerOne, which discards the
            // previous frame's value, then ORed with PlayerTwo through PlayerFour.
            if (this.gamepads == null)
            {
                // Either the D-pad or the left stick past the threshold counts. Stick Y is
                // positive upward, so Y of 0.8 is up and -0.8 is down, while exactly 0.7 counts as
                // neither. The arrow key is tested here and again for each pad, so the keyboard
                // alone can move.
                this.MoveUp = canMove && (
                    Gamepad.PlayerOne.DPad.Up == ButtonState.Pressed ||
                    Gamepad.PlayerOne.ThumbSticks.Left.Y > MOVE_THREASHOLD ||
                    Keyboard.GetState().IsKeyDown(Keys.Up));

                this.MoveDown = canMove && (
                    Gamepad.PlayerOne.DPad.Down == ButtonState.Pressed ||
                    Gamepad.PlayerOne.ThumbSticks.Left.Y < -MOVE_THREASHOLD ||
                    Keyboard.GetState().IsKeyDown(Keys.Down));

                this.MoveLeft = canMove && (
                    Gamepad.PlayerOne.DPad.Left == ButtonState.Pressed ||
                    Gamepad.PlayerOne.ThumbSticks.Left.X < -MOVE_THREASHOLD ||
                    Keyboard.GetState().IsKeyDown(Keys.Left));

                this.MoveRight = canMove && (
                    Gamepad.PlayerOne.DPad.Right == ButtonState.Pressed ||
                    Gamepad.PlayerOne.ThumbSticks.Left.X > MOVE_THREASHOLD ||
                    Keyboard.GetState().IsKeyDown(Keys.Right));

                this.MoveUp = this.MoveUp ||
                    (canMove && (
                        Gamepad.PlayerTwo.DPad.Up == ButtonState.Pressed ||
                        Gamepad.PlayerTwo.ThumbSticks.Left.Y > MOVE_THREASHOLD ||
                        Keyboard.GetState().IsKeyDown(Keys.Up)));

                this.MoveDown = this.MoveDown ||
                    (canMove && (
                        Gamepad.PlayerTwo.DPad.Down == ButtonState.Pressed ||
                        Gamepad.PlayerTwo.ThumbSticks.Left.Y < -MOVE_THREASHOLD ||
                        Keyboard.GetState().IsKeyDown(Keys.Down)));

                this.MoveLeft = this.MoveLeft ||
                    (canMove && (
                        Gamepad.PlayerTwo.DPad.Left == ButtonState.Pressed ||
                        Gamepad.PlayerTwo.ThumbSticks.Left.X < -MOVE_THREASHOLD ||
                        Keyboard.GetState().IsKeyDown(Keys.Left)));

                this.MoveRight = this.MoveRight ||
                    (canMove && (
                        Gamepad.PlayerTwo.DPad.Right == ButtonState.Pressed ||
                        Gamepad.PlayerTwo.ThumbSticks.Left.X > MOVE_THREASHOLD ||
                        Keyboard.GetState().IsKeyDown(Keys.Right)));

                this.MoveUp = this.MoveUp ||
                    (canMove && (
                        Gamepad.PlayerThree.DPad.Up == ButtonState.Pressed ||
                        Gamepad.PlayerThree.ThumbSticks.Left.Y > MOVE_THREASHOLD ||
                        Keyboard.GetState().IsKeyDown(Keys.Up)));

                this.MoveDown = this.MoveDown ||
                    (canMove && (
                        Gamepad.PlayerThree.DPad.Down == ButtonState.Pressed ||
                        Gamepad.PlayerThree.ThumbSticks.Left.Y < -MOVE_THREASHOLD ||
                        Keyboard.GetState().IsKeyDown(Keys.Down)));

                this.MoveLeft = this.MoveLeft ||
                    (canMove && (
                        Gamepad.PlayerThree.DPad.Left == ButtonState.Pressed ||
                        Gamepad.PlayerThree.ThumbSticks.Left.X < -MOVE_THREASHOLD ||
                        Keyboard.GetState().IsKeyDown(Keys.Left)));

                this.MoveRight = this.MoveRight ||
                    (canMove && (
                        Gamepad.PlayerThree.DPad.Right == ButtonState.Pressed ||
                        Gamepad.PlayerThree.ThumbSticks.Left.X > MOVE_THREASHOLD ||
                        Keyboard.GetState().IsKeyDown(Keys.Right)));

                this.MoveUp = this.MoveUp ||
                    (canMove && (
                        Gamepad.PlayerFour.DPad.Up == ButtonState.Pressed ||
                        Gamepad.PlayerFour.ThumbSticks.Left.Y > MOVE_THREASHOLD ||
                        Keyboard.GetState().IsKeyDown(Keys.Up)));

                this.MoveDown = this.MoveDown ||
                    (canMove && (
                        Gamepad.PlayerFour.DPad.Down == ButtonState.Pressed ||
                        Gamepad.PlayerFour.ThumbSticks.Left.Y < -MOVE_THREASHOLD ||
                        Keyboard.GetState().IsKeyDown(Keys.Down)));

                this.MoveLeft = this.MoveLeft ||
                    (canMove && (
                        Gamepad.PlayerFour.DPad.Left == ButtonState.Pressed ||
                        Gamepad.PlayerFour.ThumbSticks.Left.X < -MOVE_THREASHOLD ||
                        Keyboard.GetState().IsKeyDown(Keys.Left)));

                this.MoveRight = this.MoveRight ||
                    (canMove && (
                        Gamepad.PlayerFour.DPad.Right == ButtonState.Pressed ||
                        Gamepad.PlayerFour.ThumbSticks.Left.X > MOVE_THREASHOLD ||
                        Keyboard.GetState().IsKeyDown(Keys.Right)));

                // Keyboard select is evaluated together with PlayerOne, so a Space or Enter press
                // is credited to PlayerOne in firstPlayerToSelect.
                this.Select = Gamepad.PlayerOne.ButtonClick(Buttons.A) ||
                    this.KeyClick(Keys.Space) ||
                    this.KeyClick(Keys.Enter);
                if (this.Select)
                {
                    this.firstPlayerToSelect = Gamepad.PlayerOne;
                }

                // Priority follows pad order: the null check keeps the earliest player whose
                // button turned Select on.
                this.Select = this.Select || Gamepad.PlayerTwo.ButtonClick(Buttons.A);
                if (this.firstPlayerToSelect == null && this.Select)
                {
                    this.firstPlayerToSelect = Gamepad.PlayerTwo;
                }

                this.Select = this.Select || Gamepad.PlayerThree.ButtonClick(Buttons.A);
                if (this.firstPlayerToSelect == null && this.Select)
                {
                    this.firstPlayerToSelect = Gamepad.PlayerThree;
                }

                this.Select = this.Select || Gamepad.PlayerFour.ButtonClick(Buttons.A);
                if (this.firstPlayerToSelect == null && this.Select)
                {
                    this.firstPlayerToSelect = Gamepad.PlayerFour;
                }

                // Escape is read only alongside PlayerOne; B and Back work on every pad.
                this.Cancel = Gamepad.PlayerOne.ButtonClick(Buttons.B) ||
                    this.KeyClick(Keys.Escape) ||
                    Gamepad.PlayerOne.ButtonClick(Buttons.Back);

                this.Cancel = this.Cancel || Gamepad.PlayerTwo.ButtonClick(Buttons.B) ||
                    Gamepad.PlayerTwo.ButtonClick(Buttons.Back);

                this.Cancel = this.Cancel || Gamepad.PlayerThree.ButtonClick(Buttons.B) ||
                    Gamepad.PlayerThree.ButtonClick(Buttons.Back);

                this.Cancel = this.Cancel || Gamepad.PlayerFour.ButtonClick(Buttons.B) ||
                    Gamepad.PlayerFour.ButtonClick(Buttons.Back);

                // The cooldown restarts only when a move actually fired. While blocked, canMove
                // forces all flags false, so a held direction does not push the deadline further.
                if (this.MoveUp || this.MoveDown || this.MoveLeft || this.MoveRight)
                {
                    this.nextMoveTime = gameTime.TotalGameTime.TotalMilliseconds + MOVE_COOL_DOWN_MS;
                }
            }
            else
            {
                // This path accumulates with OR across the loop, so flags are cleared first. With
                // an empty array everything stays false and the keyboard is never read.
                this.MoveUp = false;
                this.MoveDown = false;
                this.MoveLeft = false;
                this.MoveRight = false;
                this.Select = false;
                this.Cancel = false;

                foreach (Gamepad g in this.gamepads)
                {
                    // Keyboard arrows are tested on every iteration, so they move the menu
                    // regardless of which pads are in the array.
                    this.MoveUp = this.MoveUp || (canMove && (
                        g.DPad.Up == ButtonState.Pressed ||
                        g.ThumbSticks.Left.Y > MOVE_THREASHOLD ||
                        Keyboard.GetState().IsKeyDown(Keys.Up)));

                    this.MoveDown = this.MoveDown || (canMove && (
                        g.DPad.Down == ButtonState.Pressed ||
                        g.ThumbSticks.Left.Y < -MOVE_THREASHOLD ||
                        Keyboard.GetState().IsKeyDown(Keys.Down)));

                    this.MoveLeft = this.MoveLeft || (canMove && (
                        g.DPad.Left == ButtonState.Pressed ||
                        g.ThumbSticks.Left.X < -MOVE_THREASHOLD ||
                        Keyboard.GetState().IsKeyDown(Keys.Left)));

                    this.MoveRight = this.MoveRight || (canMove && (
                        g.DPad.Right == ButtonState.Pressed ||
                        g.ThumbSticks.Left.X > MOVE_THREASHOLD ||
                        Keyboard.GetState().IsKeyDown(Keys.Right)));

                    // When the first pad's A is not clicked, the keyboard clicks are tested in
                    // that first iteration, so a keyboard select is credited to the first pad in
                    // the array.
                    this.Select = this.Select || g.ButtonClick(Buttons.A) ||
                        this.KeyClick(Keys.Space) ||
                        this.KeyClick(Keys.Enter);
                    // Once set, later pads cannot replace the credited pad.
                    if (this.firstPlayerToSelect == null && this.Select)
                    {
                        this.firstPlayerToSelect = g;
                    }

                    this.Cancel = this.Cancel || g.ButtonClick(Buttons.B) ||
                        this.KeyClick(Keys.Escape) ||
                        g.ButtonClick(Buttons.Back);

                    // Runs inside the loop, so after a move the deadline may be written once per
                    // pad, but every write uses the same time and gives the same value.
                    if (this.MoveUp || this.MoveDown || this.MoveLeft || this.MoveRight)
                    {
                        this.nextMoveTime = gameTime.TotalGameTime.TotalMilliseconds + MOVE_COOL_DOWN_MS;
                    }
                }
            }
        }

        /// <summary>
        /// Edge detector for keys: true only when the key was up at the previous call for that key
        /// and is down now. Held across three calls (down, down, released) it returns true, false,
        /// false, and the release stores "up" so the next press counts again. State changes only
        /// when called, so a key skipped by short-circuit evaluation keeps its old state.
        /// </summary>
        bool KeyClick(Keys key)
        {
            bool returnVal = wasUp[key] && Keyboard.GetState().IsKeyDown(key);
            // Stores the current key state rather than the returned value, so a held key yields a
            // single true.
            wasUp[key] = Keyboard.GetState().IsKeyUp(key);
            return returnVal;
        }
    }
}
