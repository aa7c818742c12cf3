namespace BrariRa.Go
{
    /// <summary>
    /// An action received from the opponent over the network.
    /// </summary>
    public struct NetworkAction
    {
        /// <summary>
        /// The menu code reads only type; location and color go unused there.
        /// </summary>
        public ActionType type;
        public BoardLocation location;
        public StoneColor color;
    }
}
