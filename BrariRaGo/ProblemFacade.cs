/*
 * Lightweight index entry for a problem asset, holding its content path, an approximate rank and
 * its type labels. Ordering and equality both look only at ApproximateRank. That lets
 * ProblemLibrary sort the entries and binary-search them by rank, using a throwaway facade with an
 * empty path and no types as the search target.
 */
using System;

namespace BrariRa.Go
{
    /// <summary>
    /// Used to sort or search problems without loading the entire thing
    /// Holds the path to pass to contentmanager
    /// </summary>
    public class ProblemFacade : IComparable
    {
        //Fields relevant to searching
        public readonly string Path;
        public readonly int ApproximateRank;
        public readonly string[] Types;

        public ProblemFacade(string path, int approximateRank, string[] types)
        {
            this.Path = path;
            this.ApproximateRank = approximateRank;
            // The array is cloned, so later changes to the caller's array don't alter this entry.
            this.Types = (string[])types.Clone();
        }

        #region IComparable Members
        
        public int CompareTo(object obj)
        {
            // obj must be a ProblemFacade. For ranks 5 and 3 the result is 1.
            ProblemFacade other = (ProblemFacade)obj;
            if (this.ApproximateRank > other.ApproximateRank)
            {
                return 1;
            }
            else if (this.ApproximateRank < other.ApproximateRank)
            {
                return -1;
            }
            else
            {
                return 0;
            }
        }

        #endregion

        public override bool Equals(object obj)
        {
            ProblemFacade that = obj as ProblemFacade;

            if (that == null)
            {
                return false;
            }
            else
            {
                return that.ApproximateRank == this.ApproximateRank;
            }
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

    }
}
