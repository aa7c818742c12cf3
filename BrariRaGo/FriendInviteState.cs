/*
 * Checks that the controlling player is signed in to Live with online sessions allowed; if not,
 * the state ends at its first update and draws nothing. Otherwise, on the first update it hosts a
 * session for that gamer through GoNetwork, hooks SomeoneJoined to set a flag, and opens the
 * system invite screen. Later updates advance the network and read input. The state ends and
 * disposes the session when the guide closes with no friend marked as invited, or when the player
 * presses Cancel. When someone joins, it builds a local black player and a remote white player and
 * moves on to network board size selection.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;

namespace BrariRa.Go
{
    /// <summary>
    /// The state showing the game invite dialog while the machine waits for
    /// a friend to join the game.
    /// </summary>
    public class FriendInviteState : GameState
    {
        /// <summary>
        /// Reads menu input from the controlling pad only, and only its Cancel is used here.
        /// </summary>
        private MenuInput input;
        private SpriteFont buttonFont;
        private SpriteFont titleFont;
        private Texture2D backImage;
        private Texture2D background;
        private TextBlock body;
        private TextBlock backText;
        private Vector2 backImageLocation;
        /// <summary>
        /// Hosting, the join hook and the invite screen are set up once, on the first update.
        /// </summary>
        private bool firstUpdate = true;
        /// <summary>
        /// Set by the SomeoneJoined handler, and checked in OnUpdate after the network has been
        /// updated.
        /// </summary>
        private bool joined = false;
        /// <summary>
        /// True when the player cannot go online; the constructor then returns before loading any
        /// assets, so update and render test it before using them.
        /// </summary>
        private bool loginNeeded = false;
        private Gamepad controllingPlayer;

        public FriendInviteState(Gamepad controllingPlayer)
        {
            input = new MenuInput(controllingPlayer);
            this.controllingPlayer = controllingPlayer;

            // Needs a signed-in gamer in this pad's slot who may host online sessions and is on
            // Live; the null test comes first so the property reads only happen on a real gamer.
            if (Gamer.SignedInGamers[controllingPlayer.PlayerIndex] == null
                || !Gamer.SignedInGamers[controllingPlayer.PlayerIndex].Privileges.AllowOnlineSessions 
                || !Gamer.SignedInGamers[controllingPlayer.PlayerIndex].IsSignedInToLive)
            {
                loginNeeded = true;
                return;
            }

            // load fonts and textures
            buttonFont = FontManager.GetFont(FontType.Text);
            titleFont = FontManager.GetFont(FontType.Title);
            backImage = Content.Load<Texture2D>(@"buttons\button_b");
            background = Content.Load<Texture2D>("Background");

            // create a viewable area used to position text and render it
            Rectangle safeRect = new Rectangle((int)(ViewRect.X + ViewRect.Width * 0.1),
                                               (int)(ViewRect.Y + ViewRect.Height * 0.1),
                                               (int)(ViewRect.Width * 0.8),
                                               (int)(ViewRect.Height * 0.8));

            // create strings for text
            body = TextBlock.GetVCenteredPositionedStringSet("Waiting for a player to join",
                                                             new Rectangle(safeRect.X, safeRect.Y, safeRect.Width, safeRect.Height - backImage.Height), 
                                                             titleFont, HAlignment.Center, FontScales.Regular);
            // The body text above fills the safe area minus a strip at the bottom as tall as the
            // button, and the button sits in the bottom-right corner; with a 1280x720 view the
            // safe area runs from 128,72 to 1152,648, so a 64-pixel button starts at 1088,584.
            backImageLocation = new Vector2(safeRect.Right - backImage.Width, safeRect.Bottom - backImage.Height);
            // The label uses the right half of that bottom strip up to the button's left edge,
            // right-aligned so it ends beside the icon.
            backText = TextBlock.GetVCenteredPositionedStringSet("Return to main menu",
                                                                 new Rectangle(safeRect.Left + safeRect.Width / 2, safeRect.Bottom - backImage.Height,
                                                                               safeRect.Width / 2 - backImage.Width, backImage.Height), 
                                                                 buttonFont, HAlignment.Right, FontScales.Regular);
        }

        /// <summary>
        /// Allows the state to run logic such as updating the world,
        /// checking for collisions, gathering input, and playing audio.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void OnUpdate(GameTime gameTime)
        {
            // The player could not go online, so nothing was set up and the state ends at once.
            if (loginNeeded)
            {
                EndState();
                return;
            }

            if (firstUpdate)
            {
                List<SignedInGamer> gamers = new List<SignedInGamer>();
                gamers.Add(controllingPlayer.Gamer as SignedInGamer);

                // Hosts for the controlling gamer alone; the as cast gives null if the pad's gamer
                // is not a SignedInGamer.
                GoNetwork.Instance.HostForFriend(gamers);
                GoNetwork.Instance.SomeoneJoined += (a, b) => { joined = true; };
                firstUpdate = false;

                // bring up the game invite screen
                try
                {
                    // If the guide is already showing, the exception is swallowed and the state
                    // keeps waiting.
                    Guide.ShowGameInvite(controllingPlayer.PlayerIndex, null);
                }
                catch (GuideAlreadyVisibleException)
                {
                }                
            }

            // if the guide is no longer visible
            if (!Guide.IsVisible)
            {
                // The loop works as an any-of test: the || keeps sent true once any friend has
                // InviteSentTo set.
                SignedInGamer localGamer = Gamer.SignedInGamers[controllingPlayer.PlayerIndex];
                bool sent = false;
                foreach (FriendGamer friend in localGamer.GetFriends())
                {
                    sent = sent || friend.InviteSentTo;
                }

                // if no invites are outstanding, the controlling player cancelled out of the invite screen
                if (!sent)
                {
                    GoNetwork.Instance.Dispose();
                    EndState();
                }
            }

            // The network is advanced every frame before the joined flag is read.
            GoNetwork.Instance.Update();

            // update input
            input.Update(gameTime);

            if (joined)
            {
                // The fresh GamePlayGoban supplies the board size passed to the local player.
                Goban goban = new GamePlayGoban();
                LocalHumanPlayer p1 = new LocalHumanPlayer(controllingPlayer, StoneColor.Black, goban.size);
                RemoteHumanPlayer p2 = new RemoteHumanPlayer(StoneColor.White);
                // Local player actions are sent to GoNetwork's handler.
                p1.ActionPerformed += GoNetwork.Instance.LocalPlayerActionPerformed;
                // bring up size selector
                EndState(new NetworkBoardSizeSelectorState(p1, p2));
            }            

            // Cancel also disposes the hosted session before ending.
            if (input.Cancel)
            {
                GoNetwork.Instance.Dispose();
                EndState();
            }
        }

        /// <summary>
        /// Allows the state to render itself.
        /// </summary>
        protected override void OnRender()
        {
            // No assets were loaded when login was needed, so drawing is skipped.
            if (loginNeeded)
            {
                return;
            }
            SpriteBatch.Begin();

            // draw background stuff
            SpriteBatch.Draw(background, ViewRect, Defines.MenuBackgroundColorModulation);
            body.DrawString(SpriteBatch, Color.White);
            SpriteBatch.Draw(backImage, backImageLocation, Color.White);
            backText.DrawString(SpriteBatch, Color.White);

            SpriteBatch.End();
        }
    }
}
