/*
 * Turns a ProblemContent into the binary layout of the runtime type named by GetRuntimeType. It
 * writes the header fields, then the initial stones, then every node in list order with its move,
 * its marks and the ids of its replies. Stones and marks share one record shape, written by
 * WriteRectangles. The reader named by GetRuntimeReader must take the same fields in the same
 * order and widths, so a change here has to be matched there.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content.Pipeline;
using Microsoft.Xna.Framework.Content.Pipeline.Serialization.Compiler;

namespace BrariRa.Go
{
    /// <summary>
    /// Writes a problem in the layout the game's <c>ProblemReader</c> reads.
    /// </summary>
    [ContentTypeWriter]
    public class ProblemWriter : ContentTypeWriter<ProblemContent>
    {
        private const float Version = 1.0f;
        /// <summary>
        /// Stone kinds and mark kinds share the value 1, which works because each kind byte is read
        /// only within its own list.
        /// </summary>
        private const byte BlackSegment = 0;
        private const byte WhiteSegment = 1;
        private const byte CircleMark = 1;
        private const byte CrossMark = 2;

        protected override void Write(ContentWriter output, ProblemContent value)
        {
            output.Write((byte)value.BoardSize);
            // 0 means the player plays black and 1 means white.
            output.Write((byte)(value.PlayerIsBlack ? 0 : 1));
            output.Write(value.Title);
            output.Write(value.Instructions);
            output.Write(Version);

            // initial stones, each as a one-point rectangle
            output.Write(value.BlackStones.Count + value.WhiteStones.Count);
            // The combined count written above lets a reader take both lists as one run of
            // records, told apart by their kind byte.
            WriteRectangles(output, BlackSegment, value.BlackStones);
            WriteRectangles(output, WhiteSegment, value.WhiteStones);

            output.Write(value.Nodes.Count);
            foreach (ProblemNodeContent node in value.Nodes)
            {
                output.Write(node.IsBlack);
                output.Write((short)node.Id);
                output.Write(node.Comment);
                // A node without a move writes (0, 0), and real points start at 1, so 0 is never a
                // board coordinate.
                output.Write((byte)(node.Move.HasValue ? node.Move.Value.X : 0));
                output.Write((byte)(node.Move.HasValue ? node.Move.Value.Y : 0));

                output.Write(node.CrossMarks.Count + node.CircleMarks.Count);
                WriteRectangles(output, CrossMark, node.CrossMarks);
                WriteRectangles(output, CircleMark, node.CircleMarks);

                output.Write(node.Children.Count);
                foreach (ProblemNodeContent child in node.Children)
                {
                    // Replies are written as ids rather than as nested nodes, so the flat node
                    // list carries the whole tree.
                    output.Write(child.Id);
                }
            }
        }

        private static void WriteRectangles(ContentWriter output, byte kind, List<Point> points)
        {
            foreach (Point point in points)
            {
                // Example: a black stone at (3, 4) is written as the bytes 0, 3, 4, 3, 4, a
                // rectangle whose two corners are the same point.
                output.Write(kind);
                output.Write((byte)point.X);
                output.Write((byte)point.Y);
                output.Write((byte)point.X);
                output.Write((byte)point.Y);
            }
        }

        public override string GetRuntimeReader(TargetPlatform targetPlatform)
        {
            return "BrariRa.Go.ProblemReader, BrariRaGo";
        }

        public override string GetRuntimeType(TargetPlatform targetPlatform)
        {
            return "BrariRa.Go.Problem, BrariRaGo";
        }
    }
}
