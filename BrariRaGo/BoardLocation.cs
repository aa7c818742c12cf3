using System;

namespace BrariRa.Go
{
    /// <summary>
    /// Represents a specific coordinate somewhere on the Go board.
    /// </summary>
    public struct BoardLocation
    {
        private int letterCoordinate;
        private int numberCoordinate;

        /// <summary>
        /// The letter coordinate component of this location.
        /// </summary>
        public char Letter
        {
            get 
            {
                // Coordinates skip 'i': 1 to 8 map to 'a' to 'h', and 9 maps to 'j' (97 + 9 =
                // 106). The result is always lowercase.
                if(97 + letterCoordinate - 1 < 105) //Letters before 'I'
                    return (char)(97 + letterCoordinate - 1);
                
                return (char)(97 + letterCoordinate);
            }
            set
            {
                // Either case is accepted. 'a' gives 1 and 'h' gives 8. 'i' throws, and 'j' gives
                // 9 because the skipped letter is subtracted.
                if(!Char.IsLetter(value))
                    throw new ArgumentException("Letter was set to a non letter character");
                if (Char.ToLower(value) < 'i')
                    letterCoordinate = Char.ToLower(value) - 97 + 1;
                else if (Char.ToLower(value) == 'i')
                    throw new ArgumentException("Letter was set to 'J' or 'j'");
                else //Letters after 'I'
                    letterCoordinate = Char.ToLower(value) - 1 - 97 + 1;
            }
        }

        /// <summary>
        /// The letter coordinate component of this location as a number.
        /// </summary>
        public int LetterCoordinate
        {
            get { return letterCoordinate; }
            set
            {
                // Only the lower bound is checked here, so the board size is not enforced by this
                // struct.
                if (value < 1)
                    throw new ArgumentException("LetterCoordinate was assigned a value less than 1");
                letterCoordinate = value;
            }
        }

        /// <summary>
        /// The number coordinate component of this location.
        /// </summary>
        public int NumberCoordinate
        {
            get { return numberCoordinate; }
            set
            {
                if (value < 1)
                    throw new ArgumentException("NumberCoordinate was assigned a value less than 1");
                numberCoordinate = value;
            }
        }
        
        /// <summary>
        /// Constructs a board location from a letter/number pair.
        /// </summary>
        /// <param name="letterCoordinate">The letter coordinate component of this location.</param>
        /// <param name="numberCoordinate">The number coordinate component of this location.</param>
        public BoardLocation(char letterCoordinate, int numberCoordinate)
        {
            // Both fields must be assigned before a struct constructor may call the property
            // setters. The setters then validate the real values.
            this.letterCoordinate = 0;
            this.numberCoordinate = 0;
            this.Letter = letterCoordinate;
            this.NumberCoordinate = numberCoordinate;
        }

        /// <summary>
        /// Constructs a board location from a letter/number pair.
        /// </summary>
        /// <param name="letterCoordinate">The letter coordinate component of this location.</param>
        /// <param name="numberCoordinate">The number coordinate component of this location.</param>
        public BoardLocation(int letterCoordinate, int numberCoordinate)
        {
            this.letterCoordinate = 0;
            this.numberCoordinate = 0;
            this.LetterCoordinate = letterCoordinate;
            this.NumberCoordinate = numberCoordinate;
        }

        /// <summary>
        /// Tests equality against another object.
        /// </summary>
        /// <param name="obj">An object to test against.</param>
        /// <returns>True if the object and this location are at the same coordinates.</returns>
        public override bool Equals(object obj)
        {
            // Callers must pass a BoardLocation; any other argument makes the unboxing cast throw.
            BoardLocation loc = (BoardLocation)obj;
            return (loc.LetterCoordinate == this.LetterCoordinate) && (loc.NumberCoordinate == this.NumberCoordinate);
        }

        /// <summary>
        /// Tests equality against another board location.
        /// </summary>
        /// <param name="a">The first location.</param>
        /// <param name="b">The second location.</param>
        /// <returns>True if the locations are the same.</returns>
        public static bool operator ==(BoardLocation a, BoardLocation b)
        {
            return a.Equals(b);
        }

        /// <summary>
        /// Test inequality against another board location.
        /// </summary>
        /// <param name="a">The first location.</param>
        /// <param name="b">The second location.</param>
        /// <returns>True if the locations are different.</returns>
        public static bool operator !=(BoardLocation a, BoardLocation b)
        {
            return !a.Equals(b);
        }

        /// <summary>
        /// Calculates a hashcode for this location.
        /// </summary>
        /// <returns>The hashcode for this location.</returns>
        public override int GetHashCode()
        {
            // Letter (3) and number (4) hash to 403. Equal locations always hash alike, and the
            // value is unique while the letter coordinate stays below 100.
            return this.numberCoordinate * 100 + this.letterCoordinate;
        }
    }
}
