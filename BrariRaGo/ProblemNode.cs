/*
 * One move in a problem's answer tree, linked to its parent and children by ProblemReader.
 */
namespace BrariRa.Go
{
    public class ProblemNode
    {
        public StoneColor Color;
        public BoardLocation? Move;
        public string FlavorText;
        public bool IsSolution;
        public ProblemNode Parent;
        public ProblemNode[] Children;
        public BoardLocation[] CrossMarks;
        public BoardLocation[] CircleMarks;

        /// <summary>
        /// Scans the children in turn for one with this color and move. A child whose Move is null
        /// never matches, and null is returned when no child fits.
        /// </summary>
        public ProblemNode GetChild(StoneColor color, BoardLocation move)
        {
            foreach (ProblemNode node in Children)
            {
                if (node.Color == color && node.Move == move)
                {
                    return node;
                }
            }

            return null;
        }
    }
}
