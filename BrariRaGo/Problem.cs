namespace BrariRa.Go
{
    /// <summary>
    /// A Problem is a specific snapshot of the board to be solved
    /// </summary>
    public class Problem
    {
        /// <summary>
        /// The locations for placement of the initial white stones
        /// </summary>
        public BoardLocation[] WhiteInitial;

        /// <summary>
        /// The locations for placement of the initial black stones
        /// </summary>
        public BoardLocation[] BlackInitial;

        /// <summary>
        /// The color of stone placed by the player (as opposed to the computer)
        /// </summary>
        public StoneColor PlayerColor;

        /// <summary>
        /// The title displayed above the problem
        /// </summary>
        public string Title;

        /// <summary>
        /// Main Instruction
        /// </summary>
        public string Instructions;

        /// <summary>
        /// Root Node of the Problem Tree
        /// </summary>
        public ProblemNode RootNode;

        /// <summary>
        /// Whether or not the rootNode is empty.
        /// </summary>
        public bool RootNodeEmpty;

        /// <summary>
        /// Size of board necessary for the problem.
        /// </summary>
        public int BoardSize;
        
    }
}
