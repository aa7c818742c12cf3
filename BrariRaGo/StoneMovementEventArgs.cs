/*
 * Event data pairing a stone colour with a board location; the parameterless constructor leaves
 * White at column 'a', row 1.
 */
using System;
using Microsoft.Xna.Framework;

namespace BrariRa.Go
{
    /// <summary>
    /// Class that stores the information in the StoneMovement Event
    /// </summary>
    public class StoneMovementEventArgs : EventArgs
    {
        public StoneColor StoneType = StoneColor.White;

        public BoardLocation EventLocation = new BoardLocation('a', 1);

        public StoneMovementEventArgs()
        {

        }

        public StoneMovementEventArgs(StoneColor stoneType, BoardLocation eventLocation)
        {
            StoneType = stoneType;
            EventLocation = eventLocation;
        }
    }
}
