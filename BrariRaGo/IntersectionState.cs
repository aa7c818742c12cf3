using System;

namespace BrariRa.Go
{
    /// <summary>
    /// Identifies the state of a board intersection.
    /// </summary>
    public struct IntersectionState
    {
        /// <summary>
        /// Is there a stone on the intersection.
        /// </summary>
        public bool IsOccupied;
        /// <summary>
        /// If this intersection has a stone, this is the stone's color.
        /// </summary>
        public StoneColor StoneColor;

        /// <summary>
        /// Creates an intersection that is or is not occupied by a stone.
        /// </summary>
        /// <param name="isOccupied">Does this intersection contain a stone.</param>
        public IntersectionState(bool isOccupied)
        {
            // An empty intersection still holds Black as its colour. Equality and hashing ignore
            // the colour when the intersection is unoccupied.
            this.IsOccupied = isOccupied;
            this.StoneColor = StoneColor.Black;
        }

        /// <summary>
        /// Creates an intersection that is occupied by a colored stone.
        /// </summary>
        /// <param name="color">The color of the stone present at this intersection.</param>
        public IntersectionState(StoneColor color)
        {
            this.IsOccupied = true;
            this.StoneColor = color;
        }

        /// <summary>
        /// An intersection that is not occupied by a stone.
        /// </summary>
        public readonly static IntersectionState Empty = new IntersectionState(false);
        /// <summary>
        /// An intersection that is occupied by a Black stone.
        /// </summary>
        public readonly static IntersectionState Black = new IntersectionState(StoneColor.Black);
        /// <summary>
        /// An intersection that is occupied by a White stone.
        /// </summary>
        public readonly static IntersectionState White = new IntersectionState(StoneColor.White);

        /// <summary>
        /// Tests equality against another object.
        /// </summary>
        /// <param name="obj">An object to test against.</param>
        /// <returns>True if the object and the intersection are the same.</returns>
        public override bool Equals(object obj)
        {
            // obj must be a boxed IntersectionState, or the cast throws. Two occupied
            // intersections are equal only if their colours match, and any two empty ones are
            // always equal.
            if(this.IsOccupied)
                return ((IntersectionState)obj).IsOccupied && (this.StoneColor == ((IntersectionState)obj).StoneColor);
            return !((IntersectionState)obj).IsOccupied;
        }

        /// <summary>
        /// Calculates a hashcode for this object.
        /// </summary>
        /// <returns>The hashcode for this object.</returns>
        public override int GetHashCode()
        {
            // This stays consistent with Equals: every empty intersection hashes to 0 whatever
            // colour it holds, and an occupied one hashes to its colour's value.
            if (this.IsOccupied)
                return (int)this.StoneColor;
            return 0;
        }

        /// <summary>
        /// Tests equality against another intersection.
        /// </summary>
        /// <param name="a">The first intersection.</param>
        /// <param name="b">The second intersection.</param>
        /// <returns>True if the intersections are the same.</returns>
        public static bool operator ==(IntersectionState a, IntersectionState b)
        {
            // Both operators go through Equals(object), so the right operand is boxed on each
            // comparison.
            return a.Equals(b);
        }

        /// <summary>
        /// Test inequality against another intersection.
        /// </summary>
        /// <param name="a">The first intersection.</param>
        /// <param name="b">The second intersection.</param>
        /// <returns>True if the intersections are different.</returns>
        public static bool operator !=(IntersectionState a, IntersectionState b)
        {
            return !a.Equals(b);
        }
    }
}
