using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace BrariRa.Go
{
    /// <summary>
    /// The build-time form of a <c>ProblemNode</c>: one move with its comment, marks and replies.
    /// </summary>
    public class ProblemNodeContent
    {
        /// <summary>
        /// Written as a short in the node entry but as an int in a parent's child list.
        /// </summary>
        public int Id;
        public bool IsBlack;
        public string Comment = string.Empty;
        /// <summary>
        /// A null Move is written as (0, 0), outside the coordinates, which count from 1.
        /// </summary>
        public Point? Move;
        public List<Point> CrossMarks = new List<Point>();
        public List<Point> CircleMarks = new List<Point>();
        public List<ProblemNodeContent> Children = new List<ProblemNodeContent>();
    }
}
