/*
 * Parses one SGF file with a single cursor into its text and builds a flat list of move nodes
 * linked by their child lists. Import finds the first '(' and hands off to ReadTree, which walks
 * nested game trees by recursion. ReadProperties turns each ';' node into a map from names to
 * values, then ReadRoot takes the settings of the first node and ReadMove reads each later one.
 * Every reader advances the shared position, and Peek and Expect are where whitespace is skipped,
 * so the calls must run in reading order. The text, position and problem fields hold the state of
 * one Import call.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content.Pipeline;

namespace BrariRa.Go
{
    /// <summary>
    /// Imports a problem from an SGF file: SZ board size, PL player colour, GN title, the root's C instructions,
    /// AB/AW initial stones, then the move tree (B/W moves, C comments with "{sol}" on the solution, MA crosses, CR circles).
    /// </summary>
    [ContentImporter(".sgf", DisplayName = "SGF Problem Importer - BrariRa Go", DefaultProcessor = "PassThroughProcessor")]
    public class SgfImporter : ContentImporter<ProblemContent>
    {
        private string text;
        private int position;
        private ProblemContent problem;

        public override ProblemContent Import(string filename, ContentImporterContext context)
        {
            text = File.ReadAllText(filename);
            // Anything before the first '(' is ignored.
            position = text.IndexOf('(');
            problem = new ProblemContent();
            if (position < 0)
            {
                throw new InvalidContentException("No SGF game tree in " + filename);
            }
            ReadTree(null, true);
            return problem;
        }

        // GameTree = "(" Node+ GameTree* ")"; a node's replies are the next node or the variations after it.
        private void ReadTree(ProblemNodeContent parent, bool isRoot)
        {
            Expect('(');
            // last starts as the parent, so the first move of a variation becomes a reply of the
            // node it branches from; at the top level last is null and that first move has no
            // parent.
            ProblemNodeContent last = parent;
            while (Peek() == ';')
            {
                position++;
                Dictionary<string, List<string>> properties = ReadProperties();
                // Only the first node of the outermost tree is read as the root, and it gets no
                // entry in Nodes.
                if (isRoot)
                {
                    ReadRoot(properties);
                    isRoot = false;
                    continue;
                }

                ProblemNodeContent node = ReadMove(properties);
                // A node with neither B nor W is dropped while last stays on the previous move, so
                // the next move attaches to that move instead.
                if (node == null)
                {
                    continue;
                }
                // Ids are indexes into Nodes in reading order, depth first, so a parent always has
                // a lower id than its replies.
                node.Id = problem.Nodes.Count;
                problem.Nodes.Add(node);
                if (last != null)
                {
                    last.Children.Add(node);
                }
                last = node;
            }
            // Each variation branches from the last move of this sequence, so the variations
            // become sibling replies of that move.
            while (Peek() == '(')
            {
                ReadTree(last, false);
            }
            Expect(')');
        }

        private void ReadRoot(Dictionary<string, List<string>> properties)
        {
            problem.BoardSize = properties.ContainsKey("SZ") ? int.Parse(properties["SZ"][0]) : 19;
            // Only a PL of exactly "W" makes the player white; a missing PL or any other value
            // keeps black.
            problem.PlayerIsBlack = !properties.ContainsKey("PL") || properties["PL"][0] != "W";
            // Only the first value of each of these properties is used.
            problem.Title = properties.ContainsKey("GN") ? properties["GN"][0] : string.Empty;
            problem.Instructions = properties.ContainsKey("C") ? properties["C"][0] : string.Empty;
            problem.BlackStones = ReadPoints(properties, "AB");
            problem.WhiteStones = ReadPoints(properties, "AW");
        }

        private ProblemNodeContent ReadMove(Dictionary<string, List<string>> properties)
        {
            // B is taken when a node has both B and W.
            string color = properties.ContainsKey("B") ? "B" : properties.ContainsKey("W") ? "W" : null;
            if (color == null)
            {
                return null;
            }

            ProblemNodeContent node = new ProblemNodeContent();
            node.IsBlack = color == "B";
            List<Point> move = ReadPoints(properties, color);
            // Move stays null for a pass, or when the value expands to more than one point, as a
            // rectangle does.
            node.Move = move.Count == 1 ? move[0] : (Point?)null;
            node.Comment = properties.ContainsKey("C") ? properties["C"][0] : string.Empty;
            node.CrossMarks = ReadPoints(properties, "MA");
            node.CircleMarks = ReadPoints(properties, "CR");
            return node;
        }

        // A point is "cd" (column c, row d, from "a" = 1), a rectangle "aa:cc"; "" and "tt" are a pass.
        private List<Point> ReadPoints(Dictionary<string, List<string>> properties, string name)
        {
            List<Point> points = new List<Point>();
            if (!properties.ContainsKey(name))
            {
                return points;
            }
            foreach (string value in properties[name])
            {
                // On boards up to 19, "tt" would be (20, 20), which is off the board, so it is
                // read as a pass; on larger boards it is a real point.
                if (value.Length < 2 || (value == "tt" && problem.BoardSize <= 19))
                {
                    continue;
                }
                // For a single point, end is the value itself and both loops run once, so "cd"
                // gives (3, 4). For "aa:cc", end is "cc", which gives columns 1 to 3 and rows 1 to
                // 3, nine points in all.
                string[] corners = value.Split(':');
                string end = corners[corners.Length - 1];
                for (int column = value[0] - 'a' + 1; column <= end[0] - 'a' + 1; column++)
                {
                    for (int row = value[1] - 'a' + 1; row <= end[1] - 'a' + 1; row++)
                    {
                        points.Add(new Point(column, row));
                    }
                }
            }
            return points;
        }

        private Dictionary<string, List<string>> ReadProperties()
        {
            Dictionary<string, List<string>> properties = new Dictionary<string, List<string>>();
            // A name is any run of letters, and its values are the bracketed strings that follow;
            // Peek allows whitespace between them.
            while (char.IsLetter(Peek()))
            {
                int start = position;
                while (char.IsLetter(text[position]))
                {
                    position++;
                }
                string name = text.Substring(start, position - start);
                List<string> values = new List<string>();
                while (Peek() == '[')
                {
                    position++;
                    StringBuilder value = new StringBuilder();
                    while (text[position] != ']')
                    {
                        // A backslash is dropped and the next character is kept as it is, so "\]"
                        // gives "]" without ending the value.
                        if (text[position] == '\\')
                        {
                            position++;
                        }
                        value.Append(text[position++]);
                    }
                    position++;
                    values.Add(value.ToString());
                }
                // A name repeated within one node replaces its earlier values.
                properties[name] = values;
            }
            return properties;
        }

        private char Peek()
        {
            // Peek moves position past whitespace as a side effect and returns '\0' at the end of
            // the text, so the callers' loops stop there.
            while (position < text.Length && char.IsWhiteSpace(text[position]))
            {
                position++;
            }
            return position < text.Length ? text[position] : '\0';
        }

        private void Expect(char expected)
        {
            if (Peek() != expected)
            {
                // The message gives the character offset into the file.
                throw new InvalidContentException(string.Format("SGF: expected '{0}' at {1}", expected, position));
            }
            position++;
        }
    }
}
