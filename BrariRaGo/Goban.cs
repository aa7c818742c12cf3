using System;
using System.Collections.Generic;


namespace BrariRa.Go
{
    public abstract class Goban
    {
        #region Fields

        /* StarPoints list */

        private static readonly IDictionary<int, ICollection<BoardLocation>> StarPointsList = new Dictionary<int, ICollection<BoardLocation>>();

        /* threshold below which additional star points are positioned in the middle of the side */
        /* chosen so that the distance keeps over 5*/
        private static readonly int sideCenterStarPointThreshold = 14;
        private static readonly int corner4x4Threshold = 12;

        /// <summary>
        /// List of star points
        /// </summary>
        public readonly ICollection<BoardLocation> starPoints;

        #endregion

        static Goban()
        {
            // classic goban
            List<BoardLocation> starPoints19 = new List<BoardLocation> {
                    new BoardLocation('d', 16), new BoardLocation('d', 10), new BoardLocation('d', 4),
                    new BoardLocation('k', 16), new BoardLocation('k', 10), new BoardLocation('k', 4),
                    new BoardLocation('q', 16), new BoardLocation('q', 10), new BoardLocation('q', 4) };

            List<BoardLocation> starPoints13 = new List<BoardLocation> {
                    new BoardLocation('d', 10), new BoardLocation('d', 4),
                    new BoardLocation('g', 7),
                    new BoardLocation('k', 10), new BoardLocation('k', 4)
            };

            List<BoardLocation> starPoints9 = new List<BoardLocation> {
                    new BoardLocation('c', 7), new BoardLocation('g', 7),
                    new BoardLocation('e', 5),
                    new BoardLocation('c', 3), new BoardLocation('g', 3)
            };

            StarPointsList = new Dictionary<int, ICollection<BoardLocation>>(3);
            StarPointsList.Add(19, starPoints19);
            StarPointsList.Add(13, starPoints13);
            StarPointsList.Add(09, starPoints9);
        }

        private IntersectionState[,] internalBoard;

        protected Goban()
        {
            this.size = 19;

            internalBoard = new IntersectionState[size, size];

            starPoints = StarPointsList[19];

            zobristHashLength = (int)Math.Ceiling((size * size * 2) / 8.0);
            zobristHash = new byte[zobristHashLength];
            for (int i = 0; i < zobristHash.Length; i++)
            {
                zobristHash[i] = 0;
            }
        }

        protected Goban(int size)
        {
            if (size < 2)
                throw new ArgumentException("A board of size less than 2 would have no use ever");

            this.size = size;

            internalBoard = new IntersectionState[size, size];

            if (StarPointsList.ContainsKey(size))
                starPoints = StarPointsList[size];
            else if (size >= 7)   // smaller boards have no frequently used playing spots other than the corners
            {
                if (size < corner4x4Threshold)  // for boards 7x7, 9x9, 11x11, place side starpoints
                {
                    List<BoardLocation> starPoints = new List<BoardLocation>();
                    starPoints.Add(new BoardLocation(3, 3));
                    starPoints.Add(new BoardLocation(3, size - 2));
                    starPoints.Add(new BoardLocation(size - 2, 3));
                    starPoints.Add(new BoardLocation(size - 2, size - 2));

                    if (size < sideCenterStarPointThreshold && size % 2 == 1)
                    {
                        // side points are placed on the sides for distance
                        starPoints.Add(new BoardLocation((size / 2 + 1), (size / 2 + 1)));
                        starPoints.Add(new BoardLocation(3, (size / 2 + 1)));
                        starPoints.Add(new BoardLocation(size - 2, (size / 2 + 1)));
                        starPoints.Add(new BoardLocation((size / 2 + 1), 3));
                        starPoints.Add(new BoardLocation((size / 2 + 1), size - 2));
                    }
                    else if (size % 2 == 1)
                    {
                        starPoints.Add(new BoardLocation((size / 2 + 1), (size / 2 + 1)));
                    }

                    this.starPoints = starPoints;
                }
                else       // for larger boards the side points are pushed in
                {
                    List<BoardLocation> starPoints = new List<BoardLocation>();
                    starPoints.Add(new BoardLocation(4, 4));
                    starPoints.Add(new BoardLocation(4, size - 3));
                    starPoints.Add(new BoardLocation(size - 3, 4));
                    starPoints.Add(new BoardLocation(size - 3, size - 3));

                    if (size < sideCenterStarPointThreshold && size % 2 == 1)
                    {
                        // side points are placed on the sides for distance
                        starPoints.Add(new BoardLocation((size / 2 + 1), (size / 2 + 1)));
                        starPoints.Add(new BoardLocation(4, (size / 2 + 1)));
                        starPoints.Add(new BoardLocation(size - 3, (size / 2 + 1)));
                        starPoints.Add(new BoardLocation((size / 2 + 1), 4));
                        starPoints.Add(new BoardLocation((size / 2 + 1), size - 3));
                    }
                    else if (size % 2 == 1)
                    {
                        starPoints.Add(new BoardLocation((size / 2 + 1), (size / 2 + 1)));
                    }

                    this.starPoints = starPoints;
                }
            }

            zobristHashLength = (int)Math.Ceiling((size * size * 2) / 8.0);
            zobristHash = new byte[zobristHashLength];
        }

        public IntersectionState this[BoardLocation location]
        {
            get
            {
                return internalBoard[location.LetterCoordinate - 1, location.NumberCoordinate - 1];
            }
            protected set
            {
                IntersectionState oldState = internalBoard[location.LetterCoordinate - 1, location.NumberCoordinate - 1];
                internalBoard[location.LetterCoordinate - 1, location.NumberCoordinate - 1] = value;

                if (oldState == value)
                    return;

                // update Zobrist hash
                int zobristOffset = ((location.LetterCoordinate-1)*size + location.NumberCoordinate-1);    // equivalent to (x * size + y)
                int zobristIndex = zobristOffset / 4;
                // zobristIndex can go from 0 to (zobristHashLength-1)
                // internal states can go from 0 to 2 so first we'll identify the element to be used and then each element
                // has 4 stones so we manage the offset and the respective shift
                int zobristShift = 2 * (zobristOffset % 4);
                if (!oldState.IsOccupied)
                    zobristHash[zobristIndex] ^= (byte) (emptyHash << zobristShift);
                else if (oldState.StoneColor == StoneColor.Black)
                    zobristHash[zobristIndex] ^= (byte) (blackHash << zobristShift);
                else if (oldState.StoneColor == StoneColor.White)
                    zobristHash[zobristIndex] ^= (byte) (whiteHash << zobristShift);

                if (!value.IsOccupied)
                    zobristHash[zobristIndex] ^= (byte)(emptyHash << zobristShift);
                else if (value.StoneColor == StoneColor.Black)
                    zobristHash[zobristIndex] ^= (byte)(blackHash << zobristShift);
                else if (value.StoneColor == StoneColor.White)
                    zobristHash[zobristIndex] ^= (byte)(whiteHash << zobristShift);
            }
        }

        public readonly int size = 19;

        protected IDictionary<StoneColor, int> captures = new Dictionary<StoneColor, int>();

        /* constant zobrist hash parameters */
        private readonly byte blackHash = 1;
        private readonly byte whiteHash = 2;
        private readonly byte emptyHash = 0;
        protected readonly int zobristHashLength = 1;

        private byte[] zobristHash;        

        private Stack<byte[]> zobristBoardStack = new Stack<byte[]>();

        #region Abstract methods

        public abstract MoveResult PlaceStone(BoardLocation location, StoneColor stone);

        public abstract MoveResult Pass();

        public abstract BoardLocation[] GetFormation(BoardLocation location, out IntersectionState intersectionState);

        public abstract void KillFormation(BoardLocation location);

        public abstract Dictionary<BoardLocation, IntersectionState> ScoreBoard(out float white, out float black);

        #endregion

        #region Auxiliary methods

        protected ICollection<BoardLocation> GetNeighbors(BoardLocation location)
        {
            List<BoardLocation> neighbors = new List<BoardLocation>(4);

            if (location.LetterCoordinate > 1)
                neighbors.Add(new BoardLocation(location.LetterCoordinate - 1, location.NumberCoordinate));

            if (location.LetterCoordinate < size)
                neighbors.Add(new BoardLocation(location.LetterCoordinate + 1, location.NumberCoordinate));
            
            if (location.NumberCoordinate > 1)
                neighbors.Add(new BoardLocation(location.LetterCoordinate, location.NumberCoordinate - 1));
            
            if (location.NumberCoordinate < size)
                neighbors.Add(new BoardLocation(location.LetterCoordinate, location.NumberCoordinate + 1));

            neighbors.TrimExcess();
            return neighbors;
        }

        #endregion

        #region Game meta information methods

        public int GetCaptures(StoneColor color)
        {
            if (!captures.ContainsKey(color))
                return 0;
            else
                return captures[color];
        }

        #endregion

        #region Zobrist 

        protected byte[] GetZobristHash()
        {
            return (byte[])zobristHash.Clone();
        }

        // recalculates the zobrist board hash
        protected byte[] GetZobristHash(bool recalculate)
        {
            if (recalculate == false)
                return (byte[])zobristHash.Clone();
            
            // internal board must be updated with the stones that have been placed
            Array.Clear(zobristHash, 0, zobristHashLength);
            for (int i=0; i<size; i++)
            {
                for (int j=0;j<size;j++)
                {
                    int zobristOffset = (i * size + j);    // equivalent to (x * size + y)
                    int zobristIndex = zobristOffset / 4;
                    // zobristIndex can go from 0 to (zobristHashLength-1)
                    // internal states can go from 0 to 2 so first we'll identify the element to be used and then each element
                    // has 4 stones so we manage the offset and the respective shift
                    int zobristShift = 2 * (zobristOffset % 4);
                    if (!internalBoard[i,j].IsOccupied)
                        zobristHash[zobristIndex] ^= (byte)(emptyHash << zobristShift);
                    else if (internalBoard[i,j].StoneColor == StoneColor.Black)
                        zobristHash[zobristIndex] ^= (byte)(blackHash << zobristShift);
                    else if (internalBoard[i,j].StoneColor == StoneColor.White)
                        zobristHash[zobristIndex] ^= (byte)(whiteHash << zobristShift);                
                }
            }

            return (byte[])zobristHash.Clone();

        }

        // pushes the current zobrist hash into the stack
        // this will preserve the current zobrist hash even if the board is changed with regards to the current one
        public void PushZobristHash()
        {
            zobristBoardStack.Push(GetZobristHash());
        }

        // pops the current zobrist hash from the stack
        // this will restore both the board and the zobrist hash with the newly popped one
        public void PopZobristHash()
        {
            zobristHash = zobristBoardStack.Pop();
            ApplyZobristHash(zobristHash);
        }

        // applies a new zobrist hash, updating the internal boards accordingly
        protected void ApplyZobristHash(byte[] newHash)
        {
            if (newHash.Length != zobristHashLength)
                throw new ArgumentException("Cannot apply a Zobrist has of incorrect length");

            for (int i = 0; i < size; i++)
            {
                for (int j = 0; j < size; j++)
                {
                    int zobristOffset = (i * size + j);    // equivalent to (x * size + y)
                    int zobristIndex = zobristOffset / 4;
                    // zobristIndex can go from 0 to (zobristHashLength-1)
                    // internal states can go from 0 to 2 so first we'll identify the element to be used and then each element
                    // has 4 stones so we manage the offset and the respective shift
                    int zobristShift = 2 * (zobristOffset % 4);
                    byte currentStoneState = (byte)((newHash[zobristIndex] >> zobristShift) & 3);  // 3 is 11b which is used to pick off two bits
                    if (currentStoneState == emptyHash)
                        internalBoard[i, j] = IntersectionState.Empty;
                    else if (currentStoneState == blackHash)
                        internalBoard[i, j] = IntersectionState.Black;
                    else if (currentStoneState == whiteHash)
                        internalBoard[i, j] = IntersectionState.White;
                }
            }

            zobristHash = (byte[])newHash.Clone();
        }

        
        public override bool Equals(object obj)
        {
            byte[] otherHash = (obj is Goban) ? ((Goban)obj).zobristHash : obj as byte[];
            if (otherHash == null || otherHash.Length != zobristHashLength)
                return false;

            for (int i = 0; i < zobristHashLength; i++)
            {
                if ((zobristHash[i] ^ otherHash[i]) != 0)
                    return false;
            }
            return true;
        }

        public override int GetHashCode()
        {
            int hashCode = 0;
            for (int i = 0; i < zobristHashLength; i++)
            {
                hashCode = hashCode ^ (zobristHash[i] << (8 * (i % 4)));
            }

            return hashCode;
        }
        
        #endregion
    }
}
