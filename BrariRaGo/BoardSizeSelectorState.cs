/*
 * Menu that lets the players pick a 9, 13 or 19 line board and then starts the game at that size.
 * The base MenuState receives the three labels and a gamepad taken from each player. While the
 * menu runs, OnUpdate pumps the optional network session each frame before the menu logic.
 * OnSelect gives the chosen size to both players, switches the music and hands control to a
 * SeriouslyPlayingState.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace BrariRa.Go
{
    public class BoardSizeSelectorState : MenuState
    {
        private Player[] players;
        private const string TITLE = "Select Board Size";
        private GoNetwork network;
        
        private static readonly string[] menuItemText = { "9 x 9",
                                                  "13 x 13",
                                                  "19 x 19" };

        public BoardSizeSelectorState(Player[] players, GoNetwork network) 
            : base(
            menuItemText, 
            TITLE, 
            getGamepads(players), 
            FontScales.Regular, 
            FontScales.Large)
        {
            this.players = players;
            this.network = network;
        }
              
        /// <summary>
        /// Every player must be a LocalHumanPlayer, or the cast throws InvalidCastException; the
        /// gamepads keep the players' order.
        /// </summary>
        private static Gamepad[] getGamepads(Player[] players)
        {
            Gamepad[] gamepads = new Gamepad[players.Length];
            for (int i = 0; i < players.Length; i++)
            {
                gamepads[i] = ((LocalHumanPlayer)(players[i])).Gamepad;
            }
            return gamepads;
        }

        protected override void OnUpdate(GameTime gameTime)
        {
            if (network != null)
            {
                network.Update();
            }
            base.OnUpdate(gameTime);
        }

        protected override void OnSelect(Gamepad chooser, int choice)
        {
            int goban_size;
            // Choice 0 gives 9 and 1 gives 13; any other index, including 2, falls through to 19.
            switch (choice)
            {
                case 0:
                    goban_size = 9;
                    break;
                case 1:
                    goban_size = 13;
                    break;
                default:
                    goban_size = 19;
                    break;
            }
            
            // Needs at least two players, and both get the same size before the game state is
            // built.
            players[0].SetGobanSize(goban_size);
            players[1].SetGobanSize(goban_size);
            SoundManager.Instance.PlayBgm(Bgm.Game, true);
            EndState(new SeriouslyPlayingState(new GamePlayGoban(goban_size), players[0], players[1], network));
        }

        protected override void OnCancel()
        {
            EndState(new ChooseColorState());
        }

    }

}
