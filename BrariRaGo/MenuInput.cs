/*
 * Turns one Gamepad and the keyboard into menu flags that are recomputed on each Update and read
 * afterwards. Directions are level-triggered but limited by a shared cool-down. Select and Cancel
 * fire once per press, through gamepad ButtonClick or edge-tracked key states. Rumble starts
 * vibration, and Update stops it RUMBLE_DURATION_MS later.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace BrariRa.Go
{
    public class MenuInput
    {
        const float MOVE_THREASHOLD = 0.7f;
        const double MOVE_COOL_DOWN_MS = 150;
        const double RUMBLE_DURATION_MS = 200;

        /// <summary>
        /// Last-seen up state per key. It is static, so all instances share it. Only Space, Enter
        /// and Escape are seeded, and KeyClick needs its key to be present.
        /// </summary>
        static Dictionary<Keys, bool> wasUp = new Dictionary<Keys, bool>();

        Gamepad gamePad;

        double nextMoveTime;
        double resetVibrationTime = Double.MaxValue;

        public bool MoveUp;
        public bool MoveDown;
        public bool MoveLeft;
        public bool MoveRight;

        public bool Select;
        public bool Cancel;

        public MenuInput(Gamepad gamePad)
        {
            this.gamePad = gamePad;

            wasUp[Keys.Space] = true;
            wasUp[Keys.Enter] = true;
            wasUp[Keys.Escape] = true;
        }

        public void Update(GameTime gameTime)
        {
            // A direction held on the D-pad, past the 0.7 stick threshold or on an arrow key
            // repeats while held, but no more often than every MOVE_COOL_DOWN_MS.
            bool move = (gameTime.TotalGameTime.TotalMilliseconds >= nextMoveTime);
            MoveUp = move &&
                (gamePad.DPad.Up == ButtonState.Pressed ||
                gamePad.ThumbSticks.Left.Y > MOVE_THREASHOLD ||
                Keyboard.GetState().IsKeyDown(Keys.Up));
            MoveDown = move && 
                (gamePad.DPad.Down == ButtonState.Pressed ||
                gamePad.ThumbSticks.Left.Y < -MOVE_THREASHOLD ||
                Keyboard.GetState().IsKeyDown(Keys.Down));
            MoveLeft = move && 
                (gamePad.DPad.Left == ButtonState.Pressed ||
                gamePad.ThumbSticks.Left.X < -MOVE_THREASHOLD ||
                Keyboard.GetState().IsKeyDown(Keys.Left));
            MoveRight = move &&
                (gamePad.DPad.Right == ButtonState.Pressed ||
                gamePad.ThumbSticks.Left.X > MOVE_THREASHOLD ||
                Keyboard.GetState().IsKeyDown(Keys.Right));

            Select = gamePad.ButtonClick(Buttons.A) || KeyClick(Keys.Space) || KeyClick(Keys.Enter);
            Cancel = gamePad.ButtonClick(Buttons.B) || gamePad.ButtonClick(Buttons.Back) || KeyClick(Keys.Escape);

            if (MoveUp || MoveDown || MoveLeft || MoveRight)
            {
                nextMoveTime = gameTime.TotalGameTime.TotalMilliseconds + MOVE_COOL_DOWN_MS;
            }

            if (resetVibrationTime > 0)
            {
                if (gameTime.TotalGameTime.TotalMilliseconds >= resetVibrationTime)
                {
                    resetVibrationTime = 0;
                    gamePad.SetVibration(0.0f, 0.0f);
                }
                else if (Double.IsPositiveInfinity(resetVibrationTime))
                {
                    resetVibrationTime = gameTime.TotalGameTime.TotalMilliseconds + RUMBLE_DURATION_MS;
                }
            }
        }

        /// <summary>
        /// Returns true only on the call where the key is down after being seen up, so a held key
        /// clicks once.
        /// </summary>
        private bool KeyClick(Keys key)
        {
            bool click;
            if (wasUp[key]) 
            {
                click = Keyboard.GetState().IsKeyDown(key);
            }
            else
            {
                click = false;
            }

            wasUp[key] = Keyboard.GetState().IsKeyUp(key);

            return click;
        }

        /// <summary>
        /// Rumble has no current time, so it marks the end as pending with infinity. The next
        /// Update replaces that with now + 200 ms, and the first Update past that time stops the
        /// vibration and sets 0, which ends the checks.
        /// </summary>
        public void Rumble()
        {
            gamePad.SetVibration(1.0f, 1.0f);
            resetVibrationTime = Double.PositiveInfinity;
        }
    }
}
