namespace BrariRa.Go
{
	/// <summary>
	/// Adds turn order and a simple ko rule to free play.
	/// </summary>
	public class GamePlayGoban : FreePlayGoban
	{
		protected byte[][] boardHistory = null;
		protected StoneColor currentColor = StoneColor.Black;
		
		public GamePlayGoban ()
		{
			InitializeBoard();
		}
		
		public GamePlayGoban (int size) : base(size)
		{
			InitializeBoard ();
		}
		
		private void InitializeBoard()
		{
			currentColor = StoneColor.Black;
			
			// [0] holds the hash from before the last accepted move and [1] the one before that.
			// The ko check only starts once both are set.
			boardHistory = new byte[2][];
			boardHistory[0] = null;
			boardHistory[1] = null;
		}
		
		/// <summary>
		/// Passing hands the turn over and gives one prisoner to the player who moves next.
		/// </summary>
		public override MoveResult Pass ()
		{
			currentColor = GetNextColor ();
			
			if (!captures.ContainsKey (currentColor)) {
				captures.Add (currentColor, 0);
			}
			
			captures [currentColor]++;
			
			return MoveResult.LegalMove;
		}
		
		public override MoveResult PlaceStone (BoardLocation location, StoneColor stone)
		{
			byte[] currentHash = GetZobristHash ();
			int kills;
			
			MoveResult moveResult = PlaceStone (location, stone, out kills);
			
			//Return early if there was a fundamental flaw in the move (i.e.
			// placing a stone on a space already occupied
			
			if (moveResult != MoveResult.LegalMove) {
				return moveResult;
			}
			
			//Return to the original board state if it's not the current color's turn
			if (stone != currentColor) {
				// The move is undone from the saved hash, and the prisoners it credited to stone
				// are taken back.
				ApplyZobristHash (currentHash);
				if (kills > 0) {
					captures [stone] -= kills;
				}
				return MoveResult.OutOfOrderTurn;
			}
			
			//Check for a ko situation
			if (boardHistory [1] != null) {
				bool koCheck = true;
			    byte[] newHash = GetZobristHash();

			    for (int i = 0; i < zobristHashLength; i++) {
					// A match means the move recreates the position from before the opponent's
					// last move.
					if ((newHash [i] ^ boardHistory [0] [i]) != 0) {
						koCheck = false;
					}
				}
				
				//disallow this move and set the board back to its original state
				if (koCheck) {
					ApplyZobristHash(currentHash);
					captures[currentColor]--;
					return MoveResult.SpaceInKo;
				}
			}

			boardHistory [1] = boardHistory [0];
			boardHistory [0] = currentHash;
			// The turn advances only after a move is accepted.
			currentColor = GetNextColor();

			if (kills == 1) {
				SoundManager.Instance.PlayFX (SoundFX.StoneCapture);
			} else if (kills > 1) {
				SoundManager.Instance.PlayFX (SoundFX.MultiStoneKill);
			}

			return MoveResult.LegalMove;
		}
		
		protected virtual StoneColor GetNextColor ()
		{
			if (currentColor == StoneColor.Black) {
				return StoneColor.White;
			} else {
				return StoneColor.Black;
			}
		}
	}
}
