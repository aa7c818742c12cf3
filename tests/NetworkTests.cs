/*
 * Drives networked games between the real game on pad 0 and a RemoteMachine that stands for a
 * second console, all in one process on the in-process session stubs. Every remote step runs
 * inside Run on the game's thread. The remote only reads its incoming packets when Update is
 * called, so tests call Update before checking what it received. Helpers sign in both sides with
 * the full game, join through an invite, and agree on a 9 x 9 board with the game playing Black.
 * The tests cover lobby matchmaking, invites, the rules for agreeing on menu choices, and an
 * opponent leaving.
 */
using System.Linq;
using BrariRa.Matchmaking;
using BrariRa.VirtualGamepad;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Net;
using Xunit;

namespace BrariRa.Go.Tests
{
    [Collection("Game")]
    public class NetworkTests
    {
        private const int Pad = 0;
        private readonly GameFixture game;

        public NetworkTests(GameFixture game)
        {
            this.game = game;
        }

        // Full game, one gamer signed in here and one on the other machine.
        private RemoteMachine SignIn()
        {
            // Reset(false) turns trial mode off, because the online menu items are locked in
            // trial.
            game.Reset(false);
            // Both sign-ins and the remote's creation happen on the game's thread, the same thread
            // that uses the session stubs.
            return game.Run(g =>
            {
                SignedInGamer.SignIn("Player One", PlayerIndex.One);
                return new RemoteMachine("Remote Player");
            });
        }

        // The remote picks a choice and confirms it once the game has confirmed its own.
        private void RemoteChooses(RemoteMachine remote, int moves)
        {
            game.Run(g =>
            {
                for (int i = 0; i < moves; i++)
                {
                    // Each MenuMoveRight moves the remote one item along; for board sizes, 0 moves
                    // give 19 x 19, 1 gives 13 x 13 and 2 gives 9 x 9, as the tests below bear
                    // out.
                    remote.SendAction(ActionType.MenuMoveRight);
                }
                remote.SendAction(ActionType.MenuSelect);
                remote.SendAction(ActionType.NetAcknoledge);
            });
        }

        // Both pick 9 x 9, the game Black and the remote White, and the intro is skipped.
        private SeriouslyPlayingState AgreeAndPlay(RemoteMachine remote)
        {
            // Two steps down pick the third board size, 9 x 9, which matches the remote's two
            // moves right.
            game.Select(Pad, 2);
            RemoteChooses(remote, 2);
            game.Until(g => g.State is NetworkColorSelectState);

            // A takes the first colour, Black, and the remote's single move right takes White.
            game.Press(Pad, PadButton.A);
            RemoteChooses(remote, 1);
            game.Until(g => g.State is SeriouslyPlayingState);
            // This A skips the intro.
            game.Press(Pad, PadButton.A);
            return game.State<SeriouslyPlayingState>();
        }

        private RemoteMachine InviteFriendAndJoin()
        {
            RemoteMachine remote = SignIn();
            // On the full-game menu, item 2 is Invite Friend.
            game.Select(Pad, 2);
            Assert.NotNull(game.State<FriendInviteState>());

            // The remote answers the invite from FriendInviteState by joining, and the game is
            // then expected to move on to choosing the board size.
            game.Run(g => remote.Session = NetworkSession.JoinInvited(new[] { remote.Gamer }));
            game.Until(g => g.State is NetworkBoardSizeSelectorState);
            return remote;
        }

        [Fact]
        public void LobbyMatchLeadsToANetworkedGame()
        {
            RemoteMachine remote = SignIn();
            game.Select(Pad, 1);
            Assert.NotNull(game.State<XblSelectionState>());
            game.Press(Pad, PadButton.A);
            Assert.NotNull(game.State<MatchmakingLobbyState>());
            // Three frames give the lobby state time to set up its session before the remote looks
            // for it.
            game.Frames(3);

            // The game became the lobby's superpeer; the remote joins it and tells its skill.
            game.Run(g =>
            {
                // Find keeps only the sessions whose slots equal every slot set in the filter, so
                // only slot 0 is checked here; [0] takes the first match.
                NetworkSessionProperties superpeer = new NetworkSessionProperties();
                superpeer[0] = 1;
                remote.Session = NetworkSession.Join(NetworkSession.Find(NetworkSessionType.PlayerMatch, new[] { remote.Gamer }, superpeer)[0]);
                // The bytes are written in the order the lobby reads them: one leading byte, then
                // two ints.
                remote.Send(null, w => { w.Write((byte)0); w.Write(1); w.Write(4); });
            });
            game.Until(g => Matchmaker.Instance.GetPeers().Count == 1);
            Assert.Equal("Remote Player", game.Run(g => Matchmaker.Instance.GetPeers()[0].Gamertag));

            // The remote invites; the Guide's message box accepts; the superpeer makes the match and the remote joins it.
            game.Run(g => remote.Send(remote.Session.RemoteGamers[0], w => w.Write((byte)3)));
            game.Until(g =>
            {
                // The remote must pull its packets with Update on every check, or a reply would
                // never appear in Received.
                remote.Update();
                return remote.Received.Any(p => p[0] == 1);
            });
            game.Run(g =>
            {
                NetworkSessionProperties match = new NetworkSessionProperties();
                // The reply carries an int starting at byte 1, just after its leading byte;
                // putting that int in slot 1 makes Find filter on it.
                match[1] = System.BitConverter.ToInt32(remote.Received.First(p => p[0] == 1), 1);
                // The remote leaves the lobby session before it joins the match.
                remote.Session.Dispose();
                remote.Session = NetworkSession.Join(NetworkSession.Find(NetworkSessionType.PlayerMatch, new[] { remote.Gamer }, match)[0]);
                // Clearing Received drops the lobby packets, so later checks see only traffic from
                // the match.
                remote.Received.Clear();
            });
            game.Until(g => g.State is NetworkBoardSizeSelectorState);

            SeriouslyPlayingState playing = AgreeAndPlay(remote);
            Goban goban = GameFixture.Field<Goban>(playing, "goban");
            Assert.Equal(9, goban.size);

            game.Move(Pad, PadButton.DPadRight);
            game.Press(Pad, PadButton.A);
            game.Run(g =>
            {
                remote.Update();
                remote.SendAction(ActionType.CursorMovement, 5, 5);
                remote.SendAction(ActionType.StonePlacement, 5, 5);
            });
            // Four frames let the game take in the remote's packets and place White's stone.
            game.Frames(4);

            // The remote must have received Black's stone on (2,1) from the game, and both stones
            // must stand on the local board.
            Assert.Contains(game.Run(g => remote.Actions()), a => a.type == ActionType.StonePlacement && a.location == new BoardLocation(2, 1) && a.color == StoneColor.Black);
            Assert.Equal(IntersectionState.Black, game.Run(g => goban[new BoardLocation(2, 1)]));
            Assert.Equal(IntersectionState.White, game.Run(g => goban[new BoardLocation(5, 5)]));
        }

        [Fact]
        public void InvitedFriendJoiningLeadsToTheBoardSizeChoice()
        {
            // Nobody signed in on the inviting pad: back to the main menu, hosting nothing.
            game.Reset(false);
            // The state is set directly while nobody is signed in on pad one; two frames later it
            // must have gone back to the main menu without any session.
            game.Run(g => g.State = new FriendInviteState(Gamepad.PlayerOne));
            game.Frames(2);
            Assert.NotNull(game.State<MainMenuState>());
            Assert.False(game.Run(g => GoNetwork.Instance.IsInSession));

            RemoteMachine remote = InviteFriendAndJoin();

            Assert.Equal("Player One", game.Run(g => remote.Session.RemoteGamers[0].Gamertag));
            // On the game's side, the remote gamer is expected to hold White.
            Assert.Equal(StoneColor.White, game.Run(g => GameFixture.Field<Player>(g.State, "remotePlayer").StoneColor));
        }

        [Fact]
        public void AcceptedInviteIsConfirmedThenJoinsTheHostsGame()
        {
            RemoteMachine remote = SignIn();
            game.Run(g =>
            {
                // The remote hosts a session for two gamers with no private slots, so the game is
                // the only one who can join it.
                remote.Session = NetworkSession.Create(NetworkSessionType.PlayerMatch, new[] { remote.Gamer }, 2, 0, null);
                Guide.ShowGameInvite(remote.Gamer, new Gamer[] { Gamer.SignedInGamers[PlayerIndex.One] });
            });
            game.Until(g => g.State is ConfirmAcceptInviteState);
            // B turns down the first invite; a second invite is then sent and accepted with A.
            game.Press(Pad, PadButton.B);
            Assert.NotNull(game.State<MainMenuState>());

            game.Run(g => Guide.ShowGameInvite(remote.Gamer, new Gamer[] { Gamer.SignedInGamers[PlayerIndex.One] }));
            game.Until(g => g.State is ConfirmAcceptInviteState);
            game.Press(Pad, PadButton.A);
            game.Until(g => g.State is NetworkBoardSizeSelectorState);
            Assert.Equal(2, game.Run(g =>
            {
                // After Update, the remote's handle must list both gamers.
                remote.Update();
                return remote.Session.AllGamers.Count;
            }));
        }

        [Fact]
        public void NetworkMenusWaitUntilBothChooseTheSameSizeAndDifferentColors()
        {
            RemoteMachine remote = InviteFriendAndJoin();

            // 19 x 19 here, 13 x 13 there: no game.
            game.Press(Pad, PadButton.A);
            game.Run(g =>
            {
                remote.SendAction(ActionType.MenuMoveRight);
                remote.SendAction(ActionType.MenuSelect);
            });
            // Ten frames give the mismatched choices time to start a game, which must not happen.
            game.Frames(10);
            Assert.NotNull(game.State<NetworkBoardSizeSelectorState>());

            // B takes back the 19 x 19 choice, one step down picks 13 x 13, and the remote's
            // acknowledgement confirms it.
            game.Press(Pad, PadButton.B);
            game.Select(Pad, 1);
            game.Run(g => remote.SendAction(ActionType.NetAcknoledge));
            game.Until(g => g.State is NetworkColorSelectState);

            // Both Black: no game; then White here.
            game.Press(Pad, PadButton.A);
            // MenuSelect with no move first means the remote picks Black too.
            game.Run(g => remote.SendAction(ActionType.MenuSelect));
            game.Frames(10);
            Assert.NotNull(game.State<NetworkColorSelectState>());

            game.Press(Pad, PadButton.B);
            // One step down picks White on this side.
            game.Select(Pad, 1);
            game.Run(g => remote.SendAction(ActionType.NetAcknoledge));
            game.Until(g => g.State is SeriouslyPlayingState);

            SeriouslyPlayingState playing = game.State<SeriouslyPlayingState>();
            Assert.Equal(13, GameFixture.Field<Goban>(playing, "goban").size);
            // The game is playing White here, so player two, the White seat, is the local human.
            Assert.IsType<LocalHumanPlayer>(GameFixture.Field<Player>(playing, "playerTwo"));
        }

        [Fact]
        public void OpponentLeavingShowsTheDisconnectScreen()
        {
            RemoteMachine remote = InviteFriendAndJoin();
            AgreeAndPlay(remote);

            // Disposing the remote's handle takes its gamer out of the session, and the game must
            // show this as a disconnect.
            game.Run(g => remote.Session.Dispose());
            game.Until(g => g.State is ConfirmStateChangeState);
            Assert.True(game.Run(g => ((ConfirmStateChangeState)g.State).IsDiscoState));

            game.Press(Pad, PadButton.A);
            Assert.NotNull(game.State<MainMenuState>());

            // Leaving during the board size choice, as B is pressed there, shows the disconnect screen too.
            remote = InviteFriendAndJoin();
            game.Run(g =>
            {
                remote.Session.Dispose();
                // Scheduling from the same call ties the B press to one frame after the leave and
                // the release to two frames after that; five frames cover both.
                g.Later(1, () => VirtualPads.Press(Pad, PadButton.B));
                g.Later(3, () => VirtualPads.Release(Pad, PadButton.B));
            });
            game.Frames(5);
            Assert.True(game.Run(g => g.State is ConfirmStateChangeState && ((ConfirmStateChangeState)g.State).IsDiscoState));
        }
    }
}
