/*
 * Runs the matchmaking lobby screen. The constructor starts a Matchmaker search for the chosen
 * fine difficulty and registers callbacks that store a found session, queue or show invite
 * dialogs, and flag the peer list for refresh. OnUpdate reads MenuInput, animates a nine-label
 * carousel of peer gamertags around the selected peer, sends invites on Select, rebuilds the
 * labels and the selected peer's profile panel when peersInvalid is set, and shows queued dialogs
 * once the Guide is closed. When matchFoundCallback has stored a session, OnUpdate hands it to
 * GoNetwork and moves on to board-size selection. OnRender draws the panel and then either the
 * carousel or a search status message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Net;

using BrariRa.Matchmaking;

namespace BrariRa.Go
{
    public class MatchmakingLobbyState : GameState
    {
        const string GAMER_INFO_LOOKING_FOR_SKILL = "Looking for skill: ";
        const string GAMER_INFO_REPUTATION = "Reputation: ";
        const string GAMER_INFO_REGION = "Region: ";
        const string GAMER_INFO_GAMER_ZONE = "Gamer Zone: ";

        const string INVITE_LABEL = "Invite";
        const string SEARCHING_FOR_LOBBY_MESSAGE = "Looking for lobby";
        const string NO_PLAYERS_MESSAGE = "Waiting for players";

        const float VERTICAL_SPACE_IN_GAMER_INFO = 35;

        const int NUMBER_OF_PEER_LABELS = 9;
        const float SCROLL_SPEED = 5;
        const int BIG_MULTIPLIER = 5;

        const float INVITE_BUTTON_FADE_SPEED = 1.6f;
        const float INITIAL_INVITE_BUTTON_FADE = 0.2f;

        /// <summary>
        /// Horizontal gap used between laid-out elements, 2% of the view width.
        /// </summary>
        float offset;

        Texture2D background;
        Rectangle backgroundRectangle;
        Texture2D paperBackground;
        Rectangle paperRectangle;
        Texture2D gamerPic;
        Rectangle gamerPicRectangle;
        Texture2D aButtonTexture;
        Rectangle aButtonRectangle;
        Vector2 inviteLabelPosition;
        string[] gamerInfoLabels;
        string[] gamerInfoValues;
        Vector2[] gamerInfoPositions;

        /// <summary>
        /// Peer list from Matchmaker.GetPeers. currentPeer indexes it and marks the peer shown in
        /// the middle label, shown in the info panel and targeted by invites.
        /// </summary>
        List<Peer> peers;
        int currentPeer;

        /// <summary>
        /// One carousel line. Origin is half the measured text, so the name is centered on Position
        /// and scales about its center.
        /// </summary>
        struct PeerLabel
        {
            public Vector2 Origin;
            public Vector2 Position;
            public string PeerName;
            public float Scale;
            public Color Color;

            public void Draw(SpriteBatch spriteBatch, SpriteFont font)
            {
                spriteBatch.DrawString(font, PeerName, Position, Color, 0, Origin, Scale, SpriteEffects.None, 0f);
            }
        }

        static readonly Color selectionColor = Color.LightSeaGreen;

        /// <summary>
        /// Nine carousel lines, with index 4 as the middle (selected) line. Indices 0 and 8 sit
        /// beyond the visible window and have scale 0 at rest.
        /// </summary>
        PeerLabel[] peerLabels;

        MenuInput input;
        int fineDifficulty;

        SpriteFont font;

        float bigScale;
        float normalScale;
        float smallScale;
        float smallerScale;

        /// <summary>
        /// Invites that arrive while the Guide is visible wait here. OnUpdate shows at most one
        /// queued dialog per frame once the Guide is closed, taking invites before decline notices.
        /// </summary>
        Queue<Peer> inviteQueue = new Queue<Peer>();
        readonly string[] inviteButtonTexts = { "Accept", "Decline" };

        Queue<Peer> inviteDeclinedQueue = new Queue<Peer>();
        readonly string[] declineInviteButtonTexts = { "Ok" };

        Gamepad controllingPlayer;
        NetworkSession gameSession;

        MatchProgress progress;

        /// <summary>
        /// Peer whose invite dialog is open. It keeps a repeat invite from that peer out of the
        /// queue while its dialog is up.
        /// </summary>
        Peer currentInviter;

        /// <summary>
        /// Set by callbacks and by scrolling, so that label names and the info panel are rebuilt
        /// once, in OnUpdate, rather than inside each callback.
        /// </summary>
        bool peersInvalid = false;
        /// <summary>
        /// Alpha of the A button and the Invite label. It is reset to INITIAL_INVITE_BUTTON_FADE on
        /// invite and raised back to 1 at INVITE_BUTTON_FADE_SPEED per second, so the fade lasts (1
        /// - 0.2) / 1.6 = 0.5 s.
        /// </summary>
        float inviteButtonAlpha = 1;

        /// <summary>
        /// Scroll state: delta is -1 (down), 1 (up) or 0 (idle), and nudge is the current pixel
        /// shift of all labels, which grows until it reaches one peerLineHeight.
        /// </summary>
        int delta = 0;
        float nudge = 0;

        /// <summary>
        /// Layout values computed by ResetPeerLabels: line spacing, the distance over which label
        /// scale falls to zero, and the Y of the carousel center.
        /// </summary>
        float peerLineHeight;
        float whole;
        float middle;

        public MatchmakingLobbyState(Gamepad controller, int fineDifficulty)
        {
            controllingPlayer = controller;
            peerLabels = new PeerLabel[NUMBER_OF_PEER_LABELS];

            // Starts matching with this player's fine difficulty as the only match datum.
            // gameComparison rates candidates and matchFoundCallback receives the session.
            progress = Matchmaker.Instance.GetMatch(gameComparison, new int[] { fineDifficulty }, controller.Gamer as SignedInGamer, matchFoundCallback);

            // Points the shared Matchmaker's invite and peer callbacks at this lobby.
            Matchmaker.Instance.InvitedToGameCallback = invitedToGameCallback;
            Matchmaker.Instance.InviteDeclinedCallback = inviteDeclinedCallback;
            Matchmaker.Instance.PeerJoinedCallback = playerJoinedCallback;
            Matchmaker.Instance.PeerLeftCallback = playerLeftCallback;

            offset = ViewRect.Width * 0.02f;

            background = Content.Load<Texture2D>("Background");

            backgroundRectangle = ViewRect;

            paperBackground = Content.Load<Texture2D>("paper_background");

            // Info panel on the right: it starts at 55% of the view width and 10% of its height,
            // and is 35% wide and 80% tall.
            paperRectangle = new Rectangle((int)(ViewRect.Width * 0.55f), (int)(ViewRect.Height * 0.1f), (int)(ViewRect.Width * 0.35f), (int)(ViewRect.Height * 0.8f));

            gamerPic = null;

            gamerPicRectangle = new Rectangle(
                paperRectangle.X + (int)(paperRectangle.Width * 0.05f),
                paperRectangle.Y + (int)(paperRectangle.Height * 0.05f),
                (int)(ViewRect.Width * 0.078f),
                (int)(ViewRect.Width * 0.078f));

            // The A button is half the picture size and vertically centered beside it. For a
            // 1280-pixel-wide view the picture is 99 px, the button 49 px, and the button's top
            // sits (99 - 49) / 2 = 25 px below the picture's top.
            int size = (int)(0.5f * gamerPicRectangle.Width);

            aButtonTexture = Content.Load<Texture2D>("buttons\\button_a");

            aButtonRectangle = new Rectangle(
                gamerPicRectangle.Right + (int)offset, 
                gamerPicRectangle.Top + (gamerPicRectangle.Height - size) / 2,
                size,
                size);

            inviteLabelPosition = new Vector2(aButtonRectangle.Right + offset / 2, aButtonRectangle.Y);

            gamerInfoLabels = new string[] {
                GAMER_INFO_LOOKING_FOR_SKILL,
                GAMER_INFO_REPUTATION,
                GAMER_INFO_REGION,
                GAMER_INFO_GAMER_ZONE
            };

            gamerInfoValues = new string[gamerInfoLabels.Length];
            gamerInfoPositions = new Vector2[gamerInfoLabels.Length];

            float startX = gamerPicRectangle.X;
            float startY = gamerPicRectangle.Y + gamerPicRectangle.Height + offset;
            // Rows start one offset below the picture. The three gaps between the four rows share
            // 90% of paperRectangle.Height minus startY.
            float space = ((paperRectangle.Height - startY) * 0.9f) / (gamerInfoLabels.Length - 1);

            for (int i = 0; i < gamerInfoLabels.Length; i++)
            {
                gamerInfoPositions[i] = new Vector2(startX, startY);
                startY += space;
            }

            // Peers
            peers = Matchmaker.Instance.GetPeers();
            currentPeer = 0;

            // The font and scales must be set before ResetPeerLabels, which uses bigScale, and
            // before updatePeerSelection, which measures names with font.
            font = FontManager.GetFont(FontType.Menu);
            bigScale = FontManager.GetScale(FontScales.Regular, font);
            normalScale = FontManager.GetScale(FontScales.Small, font);
            smallScale = FontManager.GetScale(FontScales.Small, font) * 0.7f;
            smallerScale = smallScale * 0.7f;
            
            // Gamer Infos

            ResetPeerLabels();

            input = new MenuInput(controller);
            this.fineDifficulty = fineDifficulty;

            updatePeerSelection();
            updateGamerInfo();
        }

        /// <summary>
        /// Match distance between two skill choices, normalized by the span of FineSkillLevel. With
        /// five levels, choices 1 and 3 give |1 - 3| / 4 = 0.5, and identical choices give 0.
        /// </summary>
        private float gameComparison(int[] myData, int[] hisData)
        {
            return Math.Abs(myData[0] - hisData[0]) / (float)(Defines.FineSkillLevel.Length - 1);
        }

        /// <summary>
        /// Only stores the session. The switch to the next state happens in OnUpdate.
        /// </summary>
        private void matchFoundCallback(NetworkSession session)
        {
            gameSession = session;
        }

        /// <summary>
        /// While the Guide is already showing, the invite is queued unless the same peer is already
        /// queued or its dialog is open. Otherwise the dialog opens at once.
        /// </summary>
        private void invitedToGameCallback(Peer peer)
        {
            if (Guide.IsVisible)
            {
                if (!inviteQueue.Contains(peer) && currentInviter != peer)
                {
                    inviteQueue.Enqueue(peer);
                }
            }
            else
            {
                showInviteDialog(peer);
            }
        }

        /// <summary>
        /// The peer travels as the async state, so the callback acts on the right peer even after
        /// currentInviter is cleared or replaced.
        /// </summary>
        private void showInviteDialog(Peer peer)
        {
            currentInviter = peer;

            Guide.BeginShowMessageBox(controllingPlayer.PlayerIndex, 
                "You Have Been Invited",
                string.Format("{0} ({1}) has invited you to a game.", peer.Gamertag, Defines.FineSkillLevel[peer.MatchData[0]]),
                inviteButtonTexts,
                0, MessageBoxIcon.None, inviteDialogCallback, peer);
        }

        /// <summary>
        /// Button 0 is Accept. Any other result, including null from a dismissed dialog, declines
        /// the invite.
        /// </summary>
        private void inviteDialogCallback(IAsyncResult ar)
        {
            currentInviter = null;

            int? result = Guide.EndShowMessageBox(ar);

            if (result == 0)
            {
                Matchmaker.Instance.AcceptInvite((Peer)ar.AsyncState);
            }
            else
            {
                Matchmaker.Instance.DeclineInvite((Peer)ar.AsyncState);
            }
        }

        /// <summary>
        /// Decline notices wait in their own queue while the Guide is visible and are shown after
        /// pending invites.
        /// </summary>
        private void inviteDeclinedCallback(Peer peer)
        {
            if (Guide.IsVisible)
            {
                inviteDeclinedQueue.Enqueue(peer);
            }
            else
            {
                showInviteDeclinedDialog(peer);
            }
        }

        /// <summary>
        /// Has no callback, so nothing happens when the notice is closed.
        /// </summary>
        private void showInviteDeclinedDialog(Peer peer)
        {
            Guide.BeginShowMessageBox(controllingPlayer.PlayerIndex,
                "Invite Declined",
                peer.Gamertag + " has declined your invite",
                declineInviteButtonTexts,
                0, MessageBoxIcon.None, null, null);
        }

        /// <summary>
        /// Defers the refresh to OnUpdate by setting peersInvalid.
        /// </summary>
        private void playerJoinedCallback(Peer peer, int index)
        {
            peersInvalid = true;
        }

        /// <summary>
        /// Keeps the same peer selected when someone before it leaves: with currentPeer 2 and index
        /// 0 leaving, the selection becomes 1. If the selected peer itself leaves, the previous one
        /// is selected. The result is then clamped to 0..peers.Count - 1, or to 0 for an empty
        /// list.
        /// </summary>
        private void playerLeftCallback(Peer peer, int index)
        {
            if (index <= currentPeer)
            {
                currentPeer--;
            }

            if (currentPeer < 0)
            {
                currentPeer = 0;
            }

            if (currentPeer >= peers.Count)
            {
                currentPeer = Math.Max(0, peers.Count - 1);
            }

            peersInvalid = true;
        }

        protected override void OnUpdate(GameTime gameTime)
        {
            input.Update(gameTime);

            // Check if everything is set and go to the next game state

            if (gameSession != null)
            {
                // A found session ends the lobby. The local controller plays Black, its actions
                // are forwarded through GoNetwork, and board-size selection comes next.
                GoNetwork.Instance.Session = gameSession;

                Player black = new LocalHumanPlayer(controllingPlayer, StoneColor.Black, 0);
                Player white = new RemoteHumanPlayer(StoneColor.None);

                black.ActionPerformed += new PlayerActionHandler(GoNetwork.Instance.LocalPlayerActionPerformed);

                this.EndState(new NetworkBoardSizeSelectorState(black, white));
            }

            // Check input for user

            if (input.Cancel)
            {
                EndState();
            }
            else if (peers.Count > 0)
            {
                // A new scroll starts only when none is running, so each press moves one line.
                // Down sets delta -1, which moves the labels up and selects the previous peer
                // index.
                if (input.MoveDown && delta == 0)
                {
                    delta = -1;
                }
                else if (input.MoveUp && delta == 0)
                {
                    delta = 1;
                }
                else if (input.Select)
                {
                    // Invites the peer shown in the middle and dims the A button, which then fades
                    // back in.
                    inviteButtonAlpha = INITIAL_INVITE_BUTTON_FADE;

                    SoundManager.Instance.PlayFX(SoundFX.InvitePlayer);

                    Matchmaker.Instance.InviteGamer(peers[currentPeer]);
                }
            }

            // Move the lobby down / up

            if (delta != 0)
            {
                // At SCROLL_SPEED 5, a full line of movement takes 1 / 5 = 0.2 s whatever the line
                // height.
                nudge += delta * (float)gameTime.ElapsedGameTime.TotalSeconds * peerLineHeight * SCROLL_SPEED;

                if (Math.Abs(nudge) < peerLineHeight)
                {
                    // param runs from 0 to 1 over the scroll and drives the color cross-fade.
                    float param = Math.Abs(nudge / peerLineHeight);
                    // All nine labels are re-stacked from the resting top position, shifted by
                    // nudge.
                    float y = backgroundRectangle.Y + backgroundRectangle.Height * 0.1f + nudge;

                    for (int i = 0; i < NUMBER_OF_PEER_LABELS; i++)
                    {
                        peerLabels[i].Position.Y = y;

                        // The middle label fades from selectionColor to white, while the neighbor
                        // moving into the middle (index 4 - delta) blends from white toward
                        // selectionColor.
                        if (i == peerLabels.Length / 2)
                        {
                            // Middle Option
                            peerLabels[i].Color = new Color(param * Color.White.ToVector3() + (1 - param) * selectionColor.ToVector3());
                        }
                        else if (i == peerLabels.Length / 2 - delta)
                        {
                            // Converge To White
                            peerLabels[i].Color = new Color(param * selectionColor.ToVector3() + (1 - param) * Color.White.ToVector3());
                        }
                        else
                        {
                            peerLabels[i].Color = Color.White;
                        }

                        // Scale falls linearly with distance from middle and reaches 0 at distance
                        // whole.
                        peerLabels[i].Scale = ((whole - Math.Abs(middle - y)) / whole) * bigScale;
                        y += peerLineHeight;
                    }
                    
                    // The label leaving the window stays hidden, while the one entering from the
                    // opposite edge keeps its computed scale.
                    if (delta < 0)
                    {
                        peerLabels[0].Scale = 0;
                    }
                    else
                    {
                        peerLabels[8].Scale = 0;
                    }
                }
                else
                {
                    // Once the shift reaches a full line, the labels snap back to rest and
                    // currentPeer steps by delta with wraparound: with 3 peers, currentPeer 0 and
                    // delta -1 give (0 + 3 - 1) % 3 = 2. peersInvalid then reloads the names so
                    // the snapped labels show the new neighbors.
                    SoundManager.Instance.PlayFX(SoundFX.MenuNavigate);

                    ResetPeerLabels();
                    currentPeer = (currentPeer + peers.Count + delta) % peers.Count;
                    peersInvalid = true;

                    nudge = 0;
                    delta = 0;
                }
            }

            // Data Refreshes
            if (peersInvalid)
            {
                updatePeerSelection();
                updateGamerInfo();

                peersInvalid = false;
            }

            if (inviteButtonAlpha < 1)
            {
                inviteButtonAlpha += INVITE_BUTTON_FADE_SPEED * (float)gameTime.ElapsedGameTime.TotalSeconds;

                if (inviteButtonAlpha > 1)
                {
                    inviteButtonAlpha = 1;
                }
            }

            // Shows at most one queued dialog per frame, taking invites first.
            if (!Guide.IsVisible)
            {
                if (inviteQueue.Count > 0)
                {
                    showInviteDialog(inviteQueue.Dequeue());
                }
                else if (inviteDeclinedQueue.Count > 0)
                {
                    showInviteDeclinedDialog(inviteDeclinedQueue.Dequeue());
                }
            }
        }

        /// <summary>
        /// Lays out the nine labels at rest. With view height H measured from the background's top,
        /// peerLineHeight = 0.8H / 8 = 0.1H, the labels sit at 0.1H through 0.9H, middle = 3.5 *
        /// 0.1H + 0.05H + 0.1H = 0.5H (label 4), and whole = 7 * 0.1H * 0.75 = 0.525H. Label 3 is
        /// 0.1H from middle, so its scale is 0.425 / 0.525, about 0.81 of bigScale.
        /// </summary>
        private void ResetPeerLabels()
        {
            float lineHeights = NUMBER_OF_PEER_LABELS - 2;
            float positionX = backgroundRectangle.X + backgroundRectangle.Width * 0.5f - backgroundRectangle.Width * 0.2f;

            peerLineHeight = backgroundRectangle.Height * 0.8f / (lineHeights + 1);
            float positionY = backgroundRectangle.Y + backgroundRectangle.Height * 0.1f;

            middle = lineHeights / 2 * peerLineHeight + peerLineHeight / 2 + positionY;
            whole = lineHeights * peerLineHeight * 0.75f;

            for (int i = 0; i < NUMBER_OF_PEER_LABELS; i++)
            {
                peerLabels[i].Position = new Vector2(positionX, positionY);
                peerLabels[i].Color = Color.White;
                peerLabels[i].Scale = ((whole - Math.Abs(middle - positionY)) / whole) * bigScale;
                positionY += peerLineHeight;
            }

            // Index 4 is the resting middle label. Labels 0 and 8 are the hidden buffers that come
            // into view while scrolling.
            peerLabels[4].Color = selectionColor;

            peerLabels[0].Scale = 0;
            peerLabels[8].Scale = 0;
        }

        /// <summary>
        /// Only names and origins change here. Positions, colors and scales are left to
        /// ResetPeerLabels and the scroll code.
        /// </summary>
        private void updatePeerSelection()
        {
            for (int i = 0; i < NUMBER_OF_PEER_LABELS; i++)
            {
                peerLabels[i].PeerName = peerNameFromIndex(i);
                peerLabels[i].Origin = font.MeasureString(peerLabels[i].PeerName) / 2;
            }
        }

        /// <summary>
        /// A label index maps to the peer at offset 4 - index from the selection, wrapped around
        /// the list. Adding BIG_MULTIPLIER * peers.Count keeps the sum non-negative, since the
        /// offset is at least -4. With 2 peers, currentPeer 0 and index 8: (0 + 10 - 4) % 2 = 0.
        /// Lists shorter than nine repeat names across the lines.
        /// </summary>
        private string peerNameFromIndex(int index)
        {
            if (peers.Count == 0)
            {
                return "No players in lobby";
            }

            int middle = NUMBER_OF_PEER_LABELS / 2;
            int toOffset = middle - index;

            int realIndex = (currentPeer + BIG_MULTIPLIER * peers.Count + toOffset) % peers.Count;

            return peers[realIndex].Gamertag;
        }

        /// <summary>
        /// Clears the panel when there are no peers. The null gamerPic also hides the panel
        /// contents in OnRender.
        /// </summary>
        private void updateGamerInfo()
        {
            int i;
            // Check for no peers
            if (peers == null || peers.Count == 0)
            {
                gamerPic = null;
                for (i = 0; i < gamerInfoLabels.Length; i++)
                {
                    gamerInfoValues[i] = "";
                }
                return;
            }

            if (currentPeer < 0)
            {
                currentPeer = 0;
            }

            // We have peers so do stuff
            Peer peer = peers[currentPeer];

            gamerPic = peer.Profile.GamerPicture;

            for (i = 0; i < gamerInfoLabels.Length; i++)
            {
                gamerInfoValues[i] = infoFromChoice(i, peer);
            }
        }

        /// <summary>
        /// Case numbers follow the order of gamerInfoLabels. Reputation is truncated to a whole
        /// number, and a null Region shows as N/A.
        /// </summary>
        private string infoFromChoice(int i, Peer peer)
        {
            switch (i)
            {
                case 0: // Looking for skill
                    return Defines.FineSkillLevel[peer.MatchData[0]];
                case 1: // Reputation
                    return ((int)peer.Profile.Reputation).ToString() + " out of 5";
                case 2: // Region
                    if (peer.Profile.Region != null)
                    {
                        return peer.Profile.Region.ToString();
                    }
                    else
                    {
                        return "N/A";
                    }
                case 3: // Gamer Zone
                    return peer.Profile.GamerZone.ToString();
                default:
                    return string.Empty;
            }
        }

        protected override void OnRender()
        {
            SpriteBatch.Begin();

            SpriteBatch.Draw(background, backgroundRectangle, Defines.MenuBackgroundColorModulation);
            SpriteBatch.Draw(paperBackground, paperRectangle, Color.White);

            // The panel contents are drawn only when gamerPic is set, which updateGamerInfo leaves
            // null when there are no peers.
            if (gamerPic != null)
            {
                Color colorA;
                Color colorB;

                if (inviteButtonAlpha == 255)
                {
                    colorA = Color.White;
                    colorB = Color.Black;
                }
                else
                {
                    // Scales the fade alpha to a byte, so the A button and the Invite label share
                    // the same transparency.
                    colorA = new Color((byte)255, (byte)255, (byte)255, (byte)(255 * inviteButtonAlpha));
                    colorB = new Color((byte)0, (byte)0, (byte)0, (byte)(255 * inviteButtonAlpha));
                }

                SpriteBatch.Draw(gamerPic, gamerPicRectangle, Color.White);
                SpriteBatch.Draw(aButtonTexture, aButtonRectangle, colorA);

                SpriteBatch.DrawString(font, INVITE_LABEL, inviteLabelPosition, colorB, 0, Vector2.Zero, normalScale, SpriteEffects.None, 0f);

                for (int i = 0; i < gamerInfoLabels.Length; i++)
                {
                    Vector2 positionInfo = gamerInfoPositions[i];
                    SpriteBatch.DrawString(font, gamerInfoLabels[i], positionInfo, Color.Black, 0, Vector2.Zero, smallScale, SpriteEffects.None, 0f);
                    // Each value sits VERTICAL_SPACE_IN_GAMER_INFO pixels below its label.
                    positionInfo.Y += VERTICAL_SPACE_IN_GAMER_INFO;
                    SpriteBatch.DrawString(font, gamerInfoValues[i], positionInfo, Color.Black, 0, Vector2.Zero, smallScale, SpriteEffects.None, 0f);
                }
            }

            if (peers.Count > 0)
            {
                for (int i = 0; i < NUMBER_OF_PEER_LABELS; i++)
                {
                    peerLabels[i].Draw(SpriteBatch, font);
                }
            }
            else
            {
                // With no peers, the middle slot shows the search status instead, borrowing label
                // 4's position, origin and scale. Any other status draws nothing there.
                if (progress.Status == MatchStatus.LookingForLobby)
                {
                    SpriteBatch.DrawString(font, SEARCHING_FOR_LOBBY_MESSAGE, peerLabels[4].Position, Color.White, 0, peerLabels[4].Origin, peerLabels[4].Scale, SpriteEffects.None, 0f);
                }
                else if (progress.Status == MatchStatus.Waiting)
                {
                    SpriteBatch.DrawString(font, NO_PLAYERS_MESSAGE, peerLabels[4].Position, Color.White, 0, peerLabels[4].Origin, peerLabels[4].Scale, SpriteEffects.None, 0f);
                }
            }

            SpriteBatch.End();
        }

        /// <summary>
        /// Disposes the shared Matchmaker instance when this state is disposed.
        /// </summary>
        protected override void OnDispose()
        {
            Matchmaker.Instance.Dispose();
        }
    }
}
