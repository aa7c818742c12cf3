using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework.Content;

namespace BrariRa.Go
{
    public class ProblemLibrary
    {
        private readonly ProblemFacade[] Library;

        /// <summary>
        /// Creates a new Problem Library
        /// </summary>
        /// <param name="problemList">List of paths to XNB files, and some meta stuff</param>
        public ProblemLibrary(ProblemFacade[] problemList)
        {
            this.Library = problemList;
            // This sorts the caller's array in place; BinarySearch below needs this order.
            Array.Sort(Library);
        }

        /// <summary>
        /// Gets problems of the specified type with the denoted difficulty.
        /// </summary>
        /// <param name="type">Type of problem</param>
        /// <param name="Difficulty">Rough indication of how hard problem is</param>
        /// <param name="maxNumber">Maximim number of problems to return</param>
        /// <returns>List of problems</returns>
        public Problem[] GetProblems(ContentManager contentManager, string type, int difficulty, int maxNumber)
        {
            ProblemFacade searchTarget = new ProblemFacade("", difficulty, new string[] { });
            // BinarySearch returns any matching index, so the next loop moves to the last entry
            // equal to the key before walking back.
            int index = Array.BinarySearch(Library, searchTarget);
            
            if (index < 0)
            {
                return new Problem[] { };
            }

            while (index + 1 < Library.Length && Library[index + 1].Equals(searchTarget))
            {
                index++;
            }

            List<Problem> problems = new List<Problem>();

            // Results run from the highest matching index downward and stop at maxNumber; zero or
            // less returns none.
            while (index >= 0 && problems.Count < maxNumber)
            {
                if (!Library[index].Equals(searchTarget))
                {
                    break;
                }

                for (int i = 0; i < Library[index].Types.Length; i++)
                {
                    //Add this item.
                    if (type == Defines.ProblemType[0] || Library[index].Types[i].Equals(type))
                    {
                        problems.Add(contentManager.Load<Problem>(Library[index].Path));
                        break;
                    }
                }

                index--;
            }

            return problems.ToArray();
        }
    }
}
