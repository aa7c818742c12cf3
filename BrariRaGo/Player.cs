/*
 * Models a player in a game: each player has a stone color, a 1-based board cursor, a display tag
 * and picture, and raises ActionPerformed events that other code subscribes to. LocalHumanPlayer
 * reads one gamepad through MenuInput on each Update, moves the cursor within the board size, and
 * turns select and cancel into actions depending on whether the game is playing or scoring.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;

namespace BrariRa.Go
{
    public abstract class Player
    {
        public StoneColor StoneColor;
        public BoardLocation CursorLocation;
        protected string gamerTag;
        protected Texture2D gamerPicture;

        public abstract bool Update(GameTime gameTime, StateType stateType);

        public Player(StoneColor stoneColor)
        {
            this.StoneColor = stoneColor;
            // Coordinates are 1-based. The bounds in LocalHumanPlayer.Update keep both between 1
            // and gobanSize.
            this.CursorLocation = new BoardLocation(1, 1);  // top left
        }

        public string GamerTag { get { return gamerTag; } }

        public Texture2D GamerPicture
        {
            get { return gamerPicture; }
        }

        public event EventHandler Disconnected;
        protected void OnDisconnected()
        {
            // Raising the event only when a handler is attached avoids invoking a null delegate.
            if (Disconnected != null)
                Disconnected(this, EventArgs.Empty);
        }

        public event PlayerActionHandler ActionPerformed;
        protected void OnActionPerformed(ActionType actionType)
        {
            // Each action carries the player that made it, so one handler can serve both players.
            if (ActionPerformed != null)
                ActionPerformed(new PlayerAction(actionType, this));
        }

        /// <summary>
        /// Upper bound for both cursor coordinates.
        /// </summary>
        protected int gobanSize;
        public void SetGobanSize(int size) { gobanSize = size; }

        public abstract void Dispose();
    }

    public class LocalHumanPlayer : Player
    {
        public Gamepad Gamepad;
        MenuInput input;
        StoneColor stoneColor;

        public LocalHumanPlayer(Gamepad gamePad, StoneColor stoneColor, int gobanSize)
            : base(stoneColor)
        {
            this.input = new MenuInput(gamePad);
            this.Gamepad = gamePad;
            this.stoneColor = stoneColor;
            this.gobanSize = gobanSize;
            try // the signed-in gamer lookup may fail; fall back to a default tag
            {
                this.gamerTag = Gamer.SignedInGamers[gamePad.Index].Gamertag;

                this.gamerPicture = Gamer.SignedInGamers[gamePad.Index].GetProfile().GamerPicture;
            }
            catch
            {
                // Falls back to a numbered name, so pad index 0 gives "Player 1"; the picture
                // stays null.
                this.gamerTag = "Player " + (gamePad.Index + 1).ToString();
            }
        }

        public LocalHumanPlayer(Gamepad gamePad, StoneColor stoneColor, int gobanSize,
            string gamerTag, Texture2D gamerPicture) : this(gamePad, stoneColor, gobanSize)
        {
            this.gamerTag = gamerTag;
            this.gamerPicture = gamerPicture;
        }

        public MenuInput Input { get { return input; } }

        public override bool Update(GameTime gameTime, StateType stateType)
        {
            // Input must update first so the movement and button flags reflect this frame. The
            // else-if chain acts on at most one input per call, in the order left, right, down,
            // up, select, cancel.
            input.Update(gameTime);

            // Left and up stop at 1, and right and down stop at gobanSize. On a 9 board with the
            // cursor at letter 9, MoveRight fails the check 10 <= 9 and the next branch is tried.
            if (input.MoveLeft && (CursorLocation.LetterCoordinate - 1 > 0))
            {
                CursorLocation.LetterCoordinate -= 1;
                OnActionPerformed(ActionType.CursorMovement);
            }

            else if (input.MoveRight && (CursorLocation.LetterCoordinate + 1 <= gobanSize))
            {
                CursorLocation.LetterCoordinate += 1;
                OnActionPerformed(ActionType.CursorMovement);
            }

            else if (input.MoveDown && (CursorLocation.NumberCoordinate + 1 <= gobanSize))
            {
                // Moving down raises NumberCoordinate, so number 1 is the top row, where the
                // cursor starts.
                CursorLocation.NumberCoordinate += 1;
                OnActionPerformed(ActionType.CursorMovement);
            }

            else if (input.MoveUp && (CursorLocation.NumberCoordinate - 1 > 0))
            {
                CursorLocation.NumberCoordinate -= 1;
                OnActionPerformed(ActionType.CursorMovement);
            }

            else if (input.Select)
            {
                // Select raises nothing outside Playing and Scoring.
                switch (stateType)
                {
                    case StateType.Playing:
                        OnActionPerformed(ActionType.StonePlacement);
                        break;
                    case StateType.Scoring:
                        OnActionPerformed(ActionType.ToggleDead);
                        break;
                }
            }

            else if (input.Cancel)
            {
                // Cancel raises Pass in both Playing and Scoring.
                switch (stateType)
                {
                    case StateType.Playing:
                        OnActionPerformed(ActionType.Pass);
                        break;
                    case StateType.Scoring:
                        OnActionPerformed(ActionType.Pass);
                        break;
                }
            }

            // Always returns false.
            return false;
        }

        public override void Dispose()
        {
            ;
        }
    }
}
