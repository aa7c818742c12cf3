/*
 * Board size menu for a network game: both players must confirm the same size, then both players
 * take that size and play moves to colour selection on a new board of it.
 */
using System.Collections.Generic;


namespace BrariRa.Go
{
    class NetworkBoardSizeSelectorState : NetworkMenuState
    {
        private string[] choices = { "19 x 19", "13 x 13", "9 x 9" };
        /// <summary>
        /// Parallel to choices, so the confirmed menu index picks the size.
        /// </summary>
        private int[] choiceNums = { 19, 13, 9 };

        public NetworkBoardSizeSelectorState(Player localPlayer, Player remotePlayer)
            : base(localPlayer, remotePlayer)
        {

        }

        protected override bool isValid(int myChoice, int theirChoice)
        {
            return myChoice == theirChoice;
        }

        protected override void makeReturnState(int menuOption)
        {
            localPlayer.SetGobanSize(choiceNums[menuOption]);
            remotePlayer.SetGobanSize(choiceNums[menuOption]);
            EndState(new NetworkColorSelectState(new GamePlayGoban(choiceNums[menuOption]), localPlayer, remotePlayer));
        }

        protected override IList<string> menuChoices
        {
            get { return choices; }
        }
    }
}
