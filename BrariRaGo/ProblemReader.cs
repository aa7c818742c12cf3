/*
 * Deserializes a Go problem from a content stream: fixed header fields, rectangles of initial
 * stones, then a flat list of tree nodes tagged with IDs. Read parses each section in stream
 * order, and Expand turns every rectangle into single locations. Nodes are kept in dictionaries
 * keyed by ID until all of them are read, because a child ID may point to a node that comes later.
 * A second pass links children and parents, and a synthetic root is then placed above every
 * parentless node when a node with ID 0 exists.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework.Content;

namespace BrariRa.Go
{

    public class ProblemReader : ContentTypeReader<Problem>
    {
        /// <summary>
        /// When a node contains this string, it is the solution to the problem 
        /// (the final, winning move)
        /// </summary>
        public const string IsSolutionString = "{sol}";

        /// <summary>
        /// existingInstance is always replaced by a new Problem. The fields must be read in exactly
        /// this order, because the stream carries no tags.
        /// </summary>
        protected override Problem Read(ContentReader input, Problem existingInstance)
        {
            existingInstance = new Problem();

            // Board size and player color are single bytes, and the color byte is cast straight to
            // StoneColor.
            existingInstance.BoardSize = input.ReadByte();
            existingInstance.PlayerColor = (StoneColor)input.ReadByte();
            existingInstance.Title = input.ReadString();
            existingInstance.Instructions = input.ReadString();
            float version = input.ReadSingle();

            //Store initial black and white points:
            int numSegments = input.ReadInt32();
            List<BoardLocation> whiteInitial = new List<BoardLocation>();
            List<BoardLocation> blackInitial = new List<BoardLocation>();
            int i;
            for(i = 0; i < numSegments; i++)
            {
                // A zero byte marks a black segment; any other value counts as white.
                bool isBlack = input.ReadByte() == 0;
                
                // C# evaluates arguments left to right, so the four bytes arrive as left column,
                // top row, right column, bottom row.
                IEnumerable<BoardLocation> segment = Expand(input.ReadByte(), input.ReadByte(), input.ReadByte(), input.ReadByte());

                if (isBlack)
                {
                    blackInitial.AddRange(segment);
                }
                else
                {
                    whiteInitial.AddRange(segment);
                }
            }

            existingInstance.WhiteInitial = whiteInitial.ToArray();
            existingInstance.BlackInitial = blackInitial.ToArray();


            int numNodes = input.ReadInt32();

            //Store nodes with their ID's:
            Dictionary<int, ProblemNode> idToNode = new Dictionary<int, ProblemNode>();
            Dictionary<int, List<int>> childIDs = new Dictionary<int, List<int>>();
            for(i = 0; i < numNodes; i++)
            {
                ProblemNode newNode = new ProblemNode();
                List<int> childIDList = new List<int>();
                List<BoardLocation> crossMarks = new List<BoardLocation>();
                List<BoardLocation> circleMarks = new List<BoardLocation>();

                newNode.Color = input.ReadBoolean() ? StoneColor.Black : StoneColor.White;
                int nodeID = input.ReadInt16();

                // Dictionary.Add throws ArgumentException if two nodes share an ID.
                idToNode.Add(nodeID, newNode);
                childIDs.Add(nodeID, childIDList);

                string flavorText = input.ReadString();
                // A text such as "Good move {sol}" sets IsSolution and leaves "Good move" as the
                // flavor text.
                newNode.IsSolution = flavorText.Contains(IsSolutionString);
                newNode.FlavorText = flavorText.Replace(IsSolutionString, "").Trim();

                
                byte x = input.ReadByte();
                byte y = input.ReadByte();

                // A zero in either coordinate stores no move.
                if (x == 0 || y == 0)
                {
                    //No move here
                    newNode.Move = null;
                }
                else
                {
                    newNode.Move = new BoardLocation(x, y);
                }
                
                int numMarks = input.ReadInt32();
                int j;
                for(j = 0; j < numMarks; j++)
                {
                    // Mark type 2 is a cross; every other value is a circle.
                    bool isCross = input.ReadByte() == 2;
                    IEnumerable<BoardLocation> newMarks = Expand(input.ReadByte(), input.ReadByte(), input.ReadByte(), input.ReadByte());

                    if (isCross)
                    {
                        crossMarks.AddRange(newMarks);
                    }
                    else
                    {
                        circleMarks.AddRange(newMarks);
                    }
                }

                newNode.CrossMarks = crossMarks.ToArray();
                newNode.CircleMarks = circleMarks.ToArray();
                int numChildren = input.ReadInt32();
                for(j = 0; j < numChildren; j++)
                {
                    // Child IDs are kept as numbers here, since the child may come later in the
                    // stream.
                    childIDList.Add(input.ReadInt32());
                }
            }

            //Resolve all of the child/parent relationships:
            foreach (int nodeID in idToNode.Keys)
            {
                ProblemNode node = idToNode[nodeID];
                List<int> childIDList = childIDs[nodeID];
                List<ProblemNode> children = new List<ProblemNode>();

                foreach (int childID in childIDList)
                {
                    // A child ID with no matching node throws KeyNotFoundException.
                    ProblemNode child = idToNode[childID];
                    children.Add(child);
                    child.Parent = node;
                }

                node.Children = children.ToArray();
            }
            

            // The synthetic root is built only when some node has ID 0. Otherwise RootNode stays
            // null and RootNodeEmpty is set.
            if (idToNode.ContainsKey(0))
            {
                List<ProblemNode> firstColumn = new List<ProblemNode>();
                ProblemNode rootNode = new ProblemNode();

                //Get nodes with no parents:
                foreach (ProblemNode node in idToNode.Values)
                {
                    if (node.Parent == null)
                    {
                        firstColumn.Add(node);
                        node.Parent = rootNode;
                    }
                }

                rootNode.Children = firstColumn.ToArray();
                // The root takes the color opposite to node 0's, so if node 0 is Black the root is
                // White.
                rootNode.Color = idToNode[0].Color == StoneColor.Black ? StoneColor.White : StoneColor.Black;
                rootNode.Move = null;
                rootNode.IsSolution = false;
                rootNode.FlavorText = existingInstance.Instructions;

                existingInstance.RootNode = rootNode;
                existingInstance.RootNodeEmpty = false;
            }
            else
            {
                existingInstance.RootNodeEmpty = true;
            }
            

            return existingInstance;
        }

        /// <summary>
        /// Yields every location in the inclusive rectangle, column by column, after swapping any
        /// corners given in reverse. For example (3, 2, 1, 2) becomes columns 1 to 3 on row 2,
        /// giving (1,2), (2,2) and (3,2).
        /// </summary>
        private IEnumerable<BoardLocation> Expand(int topLeftColumn, int topLeftRow, int bottomRightColumn, int bottomRightRow)
        {
            //Swap if they are out of order
            if (topLeftColumn > bottomRightColumn)
            {
                Swap(ref topLeftColumn, ref bottomRightColumn);
            }
            if (topLeftRow > bottomRightRow)
            {
                Swap(ref topLeftRow, ref bottomRightRow);
            }

            for (int col = topLeftColumn; col <= bottomRightColumn; col++)
            {
                for (int row = topLeftRow; row <= bottomRightRow; row++)
                {
                    yield return new BoardLocation(col, row);
                }
            }
        }

        private static void Swap(ref int a, ref int b)
        {
            int c = b;
            b = a;
            a = c;
        }

       
    }

}
