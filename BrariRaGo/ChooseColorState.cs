/*
 * Runs the lobby screen where up to four gamepads pick the black or white side before a game. Each
 * frame OnUpdate lets the nested LobbyPlayerContainer read every pad's clicks and move its
 * LobbyPlayer between Black, NotPlaying, White and Single. It then either ends back to the default
 * state or moves on to BoardSizeSelectorState with two LocalHumanPlayer objects. OnRender draws
 * the two color panels, one portrait per connected pad placed by its lobby state, and a prompt
 * chosen from the connected-controller count and which colors are locked in. A color counts as
 * taken only once a player on it has readied up.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace BrariRa.Go
{
    public class ChooseColorState : GameState
    {
        /// <summary>
        /// Holds the four lobby players and the Go and GoBack flags that OnUpdate checks right
        /// after each container update.
        /// </summary>
        LobbyPlayerContainer playerContainer;
        SpriteFont font;
        SpriteFont textFont;
        Texture2D background;
        Texture2D blackPlayerBackground;
        Texture2D whitePlayerBackground;
        Texture2D playerSelect;
        float normalScale;
        float textScale;
        /// <summary>
        /// Count of connected pads from the last OnUpdate. OnRender reads it to show the hot seat
        /// prompt when fewer than two are connected.
        /// </summary>
        int connectedControllers;
        /// <summary>
        /// The two panel areas: index 0 is black on the left and 1 is white on the right.
        /// GetPosition places every portrait relative to them.
        /// </summary>
        Rectangle[] rectangles;
        /// <summary>
        /// Centre-top anchor for a color name in each panel, keyed by panel index.
        /// </summary>
        Dictionary<int, Vector2> colorNamePositions;
        /// <summary>
        /// Half the measured size of "Black" or "White", so drawing at a position with this origin
        /// centres the word on it.
        /// </summary>
        Dictionary<int, Vector2> colorNameOrigins;
        Vector2 messagePos;
        Vector2 readyOrigin;
        Vector2 waitingOrigin;
        Vector2 insufficientPlayersOrigin;

        private const string WAITING_MESSAGE = "Select a Color and Press @";
        private const string READY_MESSAGE = "Press @ to Start";
        private const string NEED_2_PLAYERS_MESSAGE = "Go requires two players.\nPress @ to play a hot seat game.";
        /// <summary>
        /// These two names also serve as the asset names of the panel textures and as the player
        /// names in a hot seat game.
        /// </summary>
        private const string DEFAULT_BLACK_NAME = "Black";
        private const string DEFAULT_WHITE_NAME = "White";

        public ChooseColorState()
        {
            font = FontManager.GetFont(FontType.Menu);
            textFont = FontManager.GetFont(FontType.Text);
            background = this.Content.Load<Texture2D>("playerSelectBackground");
            blackPlayerBackground = this.Content.Load<Texture2D>(DEFAULT_BLACK_NAME);
            whitePlayerBackground = this.Content.Load<Texture2D>(DEFAULT_WHITE_NAME);
            playerSelect = this.Content.Load<Texture2D>("player_select");

            normalScale = FontManager.GetScale(FontScales.Regular, font);
            textScale = FontManager.GetScale(FontScales.Regular, textFont);

            // One lobby player per gamepad, each starting unready in the middle column.
            playerContainer = new LobbyPlayerContainer(new LobbyPlayer[]
                {
                    new LobbyPlayer(Gamepad.PlayerOne, false, LobbyPlayerState.NotPlaying, 1),
                    new LobbyPlayer(Gamepad.PlayerTwo, false, LobbyPlayerState.NotPlaying, 2),
                    new LobbyPlayer(Gamepad.PlayerThree, false, LobbyPlayerState.NotPlaying, 3),
                    new LobbyPlayer(Gamepad.PlayerFour, false, LobbyPlayerState.NotPlaying, 4)
                });

            // Splits the middle 80% of the width into two equal panels with a 10% margin on each
            // side. For a 1280x720 view, panel 0 is at x 128 and panel 1 at x 640, each 512 wide,
            // both at y 72 with height 576.
            int count = 2;
            rectangles = new Rectangle[count];
            for (int i = 0; i < count; i++)
            {
                rectangles[i] = new Rectangle(
                    (int)((i * ViewRect.Width * .8f / count) + ViewRect.Width * .1f),
                    (int)(ViewRect.Height * .1f),
                    (int)(ViewRect.Width * .8f / count),
                    (int)(ViewRect.Height * .8f));
            }

            colorNamePositions = new Dictionary<int, Vector2>(count);
            for (int i = 0; i < count; i++)
            {
                // For the 1280x720 example, panel 0's name anchor is (128 + 256, 72 + 576 × 0.2) =
                // (384, 187.2).
                colorNamePositions.Add(i,
                    new Vector2(rectangles[i].X + rectangles[i].Width / 2, rectangles[i].Y + rectangles[i].Height * .2f));
            }

            colorNameOrigins = new Dictionary<int, Vector2>(count);
            for (int i = 0; i < count; i++)
            {
                string color = (i == 0) ? DEFAULT_BLACK_NAME : DEFAULT_WHITE_NAME;
                Vector2 origin = font.MeasureString(color);
                colorNameOrigins.Add(i, new Vector2(origin.X / 2, origin.Y / 2));
            }

            messagePos = new Vector2(this.ViewRect.Width * .5f, this.ViewRect.Height * .8f);

            // Halving each prompt's measured size puts its origin at the text's centre, so every
            // prompt is centred on messagePos, which is mid-width and 80% down.
            readyOrigin = new Vector2(textFont.MeasureString(READY_MESSAGE).X / 2, textFont.MeasureString(READY_MESSAGE).Y / 2);
            waitingOrigin = new Vector2(textFont.MeasureString(WAITING_MESSAGE).X / 2, textFont.MeasureString(WAITING_MESSAGE).Y / 2);
            insufficientPlayersOrigin = textFont.MeasureString(NEED_2_PLAYERS_MESSAGE) / 2f;
        }

        protected override void OnUpdate(GameTime gameTime)
        {
            // The container must update before the flags below are read, so a Go or GoBack set by
            // this frame's clicks takes effect in the same frame.
            playerContainer.Update();

            // Check for minimum participants to start the game
            connectedControllers = 0;
            // Reads XNA's GamePad directly for indices 0 to 3. This count only steers the prompt
            // in OnRender; the container keeps its own count for the hot seat rule.
            for (int i = 0; i < 4; i++)
                if (GamePad.GetState((PlayerIndex)i).IsConnected)
                    connectedControllers++;

            // Go back to the previous menu
            if (playerContainer.GoBack)
            {
                // With no argument the state is disposed and control returns to
                // GameState.DefaultState.
                EndState();
            }
            else if (playerContainer.Go)
            {
                // Now we have 2 players locked in, go play the game!
                Gamepad black = null;
                Gamepad white = null;
                // A Single player fills both sides, so in hot seat mode black and white end up as
                // the same pad.
                for (int i = 0; i < playerContainer.Players.Length; i++)
                {
                    if (playerContainer.Players[i].State == LobbyPlayerState.Black
                        || playerContainer.Players[i].State == LobbyPlayerState.Single)
                        black = playerContainer.Players[i].Pad;
                    if (playerContainer.Players[i].State == LobbyPlayerState.White
                        || playerContainer.Players[i].State == LobbyPlayerState.Single)
                        white = playerContainer.Players[i].Pad;
                }

                // The goban is only used here for its size field, which each player gets as its
                // cursor bound.
                var goban = new GamePlayGoban(19);

                LocalHumanPlayer[] players = null;
                // Separate pads look up their signed-in gamer tags. One shared pad instead gets
                // the fixed names "Black" and "White" and no picture, so the two sides can still
                // be told apart.
                if (black != white)
                    players = new LocalHumanPlayer[] {
                        new LocalHumanPlayer(black, StoneColor.Black, goban.size),
                        new LocalHumanPlayer(white, StoneColor.White, goban.size)
                    };
                else
                    players = new LocalHumanPlayer[] {
                        new LocalHumanPlayer(black, StoneColor.Black, goban.size, DEFAULT_BLACK_NAME, null),
                        new LocalHumanPlayer(white, StoneColor.White, goban.size, DEFAULT_WHITE_NAME, null)
                    };

                // Ends and disposes this state, handing both players to the board size screen.
                EndState(new BoardSizeSelectorState(players, null));
            }
        }

        protected override void OnRender()
        {
            SpriteBatch.Begin();

            // Draw Background
            SpriteBatch.Draw(background, new Rectangle(0, 0, ViewRect.Width, ViewRect.Height), new Color((byte)100, (byte)100, (byte)100));

            // Draw the two color backgrounds
            for (int i = 0; i < rectangles.Length; i++)
            {
                Texture2D currentTexture = (i == 0) ? blackPlayerBackground : whitePlayerBackground;
                // Black's panel is anchored at 10% of the width and white's at 90%. The origin x
                // is 0 for black and the full texture width for white, so black's left edge and
                // white's right edge sit on those anchors and both panels extend toward the
                // centre.
                float x = (i == 0) ? ViewRect.Width * .1f : ViewRect.Width * .9f;
                float y = ViewRect.Height * .5f;
                Vector2 pos = new Vector2(x, y);

                Vector2 origin = new Vector2(i * currentTexture.Width, currentTexture.Height / 2);

                SpriteBatch.Draw(currentTexture, pos, null, Color.White, 0f, origin, normalScale, SpriteEffects.None, 0f);
            }

            for (int i = 0; i < playerContainer.Players.Length; i++)
            {
                // Only connected pads get a portrait, drawn at half scale and centred on the spot
                // GetPosition returns.
                if (playerContainer.Players[i].Pad.IsConnected)
                {
                    Rectangle sourceRect = GetSourceRect(i, playerContainer.Players[i].IsReady);

                    SpriteBatch.Draw(
                        playerSelect,
                        GetPosition(i),
                        sourceRect,
                        Color.White, 0f,
                        new Vector2(sourceRect.Width / 2, sourceRect.Height / 2),
                        0.5f,
                        SpriteEffects.None,
                        0f);
                }
            }

            // Prompt priority: with under two pads it offers hot seat, with both colors held by
            // ready players it says start, and otherwise it asks for a color.
            if (connectedControllers < 2)
            {
                SpriteBatch.DrawString(textFont, NEED_2_PLAYERS_MESSAGE, messagePos, Color.White, 0f,
                    insufficientPlayersOrigin, textScale, SpriteEffects.None, 0f);
            }
            else if (playerContainer.IsBlackOccupied() && playerContainer.IsWhiteOccupied())
            {
                SpriteBatch.DrawString(textFont, READY_MESSAGE, messagePos, Color.White, 0f,
                    readyOrigin, textScale, SpriteEffects.None, 0f);
            }
            else
            {
                SpriteBatch.DrawString(textFont, WAITING_MESSAGE, messagePos, Color.White, 0f,
                    waitingOrigin, textScale, SpriteEffects.None, 0f);
            }

            SpriteBatch.End();
        }

        /// <summary>
        /// Find the player's portrait position based on the player's relative position 
        /// to the center respective to each rectangle.
        /// </summary>
        private Vector2 GetPosition(int i)
        {
            // Black centres the portrait in panel 0. NotPlaying puts it on panel 0's right edge,
            // the border between the panels. White or Single centres it in panel 1.
            float x;
            var state = playerContainer.Players[i].State;
            if (state == LobbyPlayerState.Black)
                x = (float)(rectangles[0].Left + rectangles[0].Width * 0.5);
            else if (state == LobbyPlayerState.NotPlaying)
                x = rectangles[0].Right;
            else
                x = (float)(rectangles[1].Left + rectangles[1].Width * 0.5);

            // Each player index gets its own row at 20%, 38%, 56% or 74% down the panel. With the
            // 1280x720 panels, player 2 sits at y 72 + 576 × 0.56 = 394.56.
            float y = (float)(rectangles[0].Top + rectangles[0].Height * (.2 + i * .18));

            return new Vector2(x, y);
        }

        /// <summary>
        /// Chose the player's texture based on ready state.
        /// 4 Pictures on the row; row one = waiting, row two = ready.
        /// 
        /// Order is P1, P2, P3, P4
        /// </summary>
        private Rectangle GetSourceRect(int i, bool isReady)
        {
            // For a 512x256 sheet, w and h are both 128, so ready player 2 gets the rectangle
            // (256, 128, 128, 128).
            float w = playerSelect.Width / 4f, h = playerSelect.Height / 2f;

            float x = w * i;
            float y = isReady ? h : 0;

            return new Rectangle((int)x, (int)y, (int)w, (int)h);
        }

        /// <summary>
        /// Owns the lobby players' state changes and the two flags OnUpdate reads. Neither flag is
        /// cleared once set, so the state ends on the first frame either becomes true.
        /// </summary>
        private class LobbyPlayerContainer
        {
            LobbyPlayer[] players;
            bool goBack;
            bool go;

            public LobbyPlayerContainer(LobbyPlayer[] players)
            {
                this.players = players;
                go = false;
                goBack = false;
            }

            public void Update()
            {
                // This local count decides whether Start or A switches a pad into Single hot seat
                // mode.
                int connectedControllers = 0;
                for (int i = 0; i < players.Length; i++)
                    if (players[i].Pad.IsConnected)
                        connectedControllers++;

                // Each player acts on at most one of left, right, back or the color-conflict rules
                // per frame. Start and A are checked separately afterward, so they can combine
                // with any of those.
                for (int i = 0; i < players.Length; i++)
                {
                    var player = players[i];

                    // ButtonClick fires only on the frame a button goes down, so holding the stick
                    // moves a player one step, and ready players cannot move. Moving left from
                    // White returns to the middle. From the middle or Black it goes to Black,
                    // unless a ready player already holds Black, in which case the player lands in
                    // the middle. Moving right mirrors this for White.
                    if ((player.Pad.ButtonClick(Buttons.LeftThumbstickLeft) ||
                        player.Pad.ButtonClick(Buttons.DPadLeft)) && !player.IsReady)
                    {
                        // Toggle left between Black/NotPlaying
                        if (player.State == LobbyPlayerState.White)
                        {
                            SoundManager.Instance.PlayFX(SoundFX.MenuNavigate);
                            player.State = LobbyPlayerState.NotPlaying;
                        }
                        else if (IsBlackOccupied())
                        {
                            SoundManager.Instance.PlayFX(SoundFX.MenuNavigate);
                            player.State = LobbyPlayerState.NotPlaying;
                        }
                        else
                        {
                            SoundManager.Instance.PlayFX(SoundFX.MenuNavigate);
                            player.State = LobbyPlayerState.Black;
                        }
                    }

                    else if ((players[i].Pad.ButtonClick(Buttons.LeftThumbstickRight) ||
                        player.Pad.ButtonClick(Buttons.DPadRight)) && !players[i].IsReady)
                    {
                        // Toggle right between White/NotPlaying
                        if (player.State == LobbyPlayerState.Black)
                        {
                            SoundManager.Instance.PlayFX(SoundFX.MenuNavigate);
                            player.State = LobbyPlayerState.NotPlaying;
                        }
                        else if (IsWhiteOccupied())
                        {
                            SoundManager.Instance.PlayFX(SoundFX.MenuNavigate);
                            player.State = LobbyPlayerState.NotPlaying;
                        }
                        else
                        {
                            SoundManager.Instance.PlayFX(SoundFX.MenuNavigate);
                            player.State = LobbyPlayerState.White;
                        }
                    }

                    else if (player.Pad.ButtonClick(Buttons.Back) ||
                        player.Pad.ButtonClick(Buttons.B))
                    {
                        // Back or B first cancels a ready flag; only an unready player pressing it
                        // leaves the lobby.
                        if (player.IsReady)
                            player.IsReady = false;
                        else
                            goBack = true;
                    }

                    else if (IsWhiteOccupied() && IsBlackOccupied())
                    {
                        // Once both colors are held by ready players, every unready player is
                        // pushed back to the middle.
                        if (!player.IsReady)
                            player.State = LobbyPlayerState.NotPlaying;
                    }

                    else if (IsWhiteOccupied() && player.State == LobbyPlayerState.White)
                    {
                        // An unready player sitting on a color that another player has readied on
                        // is bumped to the middle.
                        if (!player.IsReady)
                            player.State = LobbyPlayerState.NotPlaying;
                    }

                    else if (IsBlackOccupied() && player.State == LobbyPlayerState.Black && !player.IsReady)
                    {
                        player.State = LobbyPlayerState.NotPlaying;
                    }



                    // Start or A with under two connected pads makes the presser Single and ready,
                    // and TryToGo then sets go at once because Single covers both colors.
                    // Otherwise the first press readies a player who has picked a color, a press
                    // by an already ready player tries to start, and a press by a middle player
                    // does nothing.
                    if (player.Pad.ButtonClick(Buttons.Start) || player.Pad.ButtonClick(Buttons.A))
                    {
                        if (connectedControllers < 2)
                        {
                            player.State = LobbyPlayerState.Single;
                            player.IsReady = true;
                            TryToGo();
                        }
                        if (player.IsReady)
                            TryToGo();
                        else if (player.State != LobbyPlayerState.NotPlaying)
                        {
                            player.IsReady = true;
                            SoundManager.Instance.PlayFX(SoundFX.MenuSelect);
                        }
                    }
                }
            }

            private void TryToGo()
            {
                // A ready Single player counts for both sides; otherwise both a ready Black and a
                // ready White are needed.
                bool blackReady = false;
                bool whiteReady = false;
                for (int i = 0; i < players.Length; i++)
                {
                    if (players[i].IsReady)
                    {
                        if (players[i].State == LobbyPlayerState.White || players[i].State == LobbyPlayerState.Single)
                            whiteReady = true;
                        if (players[i].State == LobbyPlayerState.Black || players[i].State == LobbyPlayerState.Single)
                            blackReady = true;
                    }
                }

                if ((blackReady && whiteReady) || players.Length < 2)
                {
                    go = true;
                }
            }

            /// <summary>
            /// Only a ready player holds a color, so a player who has merely moved onto it does not
            /// block others.
            /// </summary>
            public bool IsWhiteOccupied()
            {
                for (int i = 0; i < players.Length; i++)
                    if (players[i].State == LobbyPlayerState.White && players[i].IsReady)
                        return true;
                return false;
            }

            public bool IsBlackOccupied()
            {
                for (int i = 0; i < players.Length; i++)
                    if (players[i].State == LobbyPlayerState.Black && players[i].IsReady)
                        return true;
                return false;
            }

            public LobbyPlayer[] Players
            {
                get { return players; }
            }
            public bool GoBack
            {
                get { return goBack; }
            }
            public bool Go
            {
                get { return go; }
            }
        }

        /// <summary>
        /// NotPlaying is the middle column; Single means one pad plays both colors in hot seat
        /// mode.
        /// </summary>
        private enum LobbyPlayerState
        {
            White, Black, NotPlaying, Single
        }

        /// <summary>
        /// Mutable record of one pad's lobby choice, changed in place by the container.
        /// </summary>
        private class LobbyPlayer
        {
            public Gamepad Pad;
            public bool IsReady;
            public LobbyPlayerState State;
            public LobbyPlayer(Gamepad pad, bool isReady, LobbyPlayerState state, int playerNum)
            {
                this.Pad = pad;
                this.IsReady = isReady;
                this.State = state;
            }
        }
    }
}
