using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace BrariRa.Go
{
    /// <summary>
    /// The build-time form of a <c>Problem</c>: the board, its initial stones and the tree of moves.
    /// Points are (column, row) from 1.
    /// </summary>
    public class ProblemContent
    {
        /// <summary>
        /// Written as a single byte, so sizes above 255 are truncated.
        /// </summary>
        public int BoardSize = 19;
        public bool PlayerIsBlack = true;
        public string Title = string.Empty;
        public string Instructions = string.Empty;
        /// <summary>
        /// Each stone is written with its coordinates cast to bytes.
        /// </summary>
        public List<Point> BlackStones = new List<Point>();
        public List<Point> WhiteStones = new List<Point>();
        public List<ProblemNodeContent> Nodes = new List<ProblemNodeContent>();
    }
}
