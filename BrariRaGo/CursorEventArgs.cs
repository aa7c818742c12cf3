/*
 * Event data carrying a board location and a stone color, both fixed at construction.
 */
using System;

namespace BrariRa.Go
{
    class CursorEventArgs : EventArgs
    {
        public readonly BoardLocation location;
        public readonly StoneColor color;

        public CursorEventArgs(BoardLocation location, StoneColor color)
        {
            this.location = location;
            this.color = color;
        }
    }
}
