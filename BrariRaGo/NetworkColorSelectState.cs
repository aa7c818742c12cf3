/*
 * Lets the local and remote players each pick Black or White, accepting only different picks, then
 * assigns colours and starts a networked SeriouslyPlayingState on the given board.
 */
using System.Collections.Generic;

namespace BrariRa.Go
{
    class NetworkColorSelectState : NetworkMenuState
    {
        private Goban goban;
        private string[] choices = new string[] { "Black", "White" };
        private StoneColor[] choiceColors = { StoneColor.Black, StoneColor.White };
        

        public NetworkColorSelectState(Goban goban, 
                Player localPlayer, Player remotePlayer)
            : base(localPlayer, remotePlayer)
        {
            this.goban = goban;
       }

        /// <summary>
        /// Both picks are indexes into choices, so equal indexes mean both wanted the same colour.
        /// </summary>
        protected override bool isValid(int myChoice, int theirChoice)
        {
            return (myChoice != theirChoice);
        }


        protected override void makeReturnState (int menuOption) 
        { 
            Player blackPlayer;
            Player whitePlayer;
            // The local pick decides both sides, e.g. index 1 (White) makes the remote player
            // Black.
            if ( choiceColors[ menuOption ] == StoneColor.Black )
            {
                whitePlayer = remotePlayer;
                blackPlayer = localPlayer;
            }
            else
            {
                whitePlayer = localPlayer;
                blackPlayer = remotePlayer;
            }

            whitePlayer.StoneColor = StoneColor.White;
            blackPlayer.StoneColor = StoneColor.Black;

            this.EndState(new SeriouslyPlayingState(goban, blackPlayer, whitePlayer, GoNetwork.Instance));
        }

        protected override IList<string> menuChoices { get { return choices; } }


    }
}
