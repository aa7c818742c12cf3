/*
 * Implements a Go board with no turn order: it places stones, removes opposing groups left without
 * liberties, rejects occupied, off-board and suicide moves, and estimates a final score. Groups
 * are found by a walk outward from one stone over same-coloured orthogonal neighbours, and
 * liberties are the distinct empty neighbours of that group. Captured stones are tallied in the
 * inherited captures dictionary under the capturing colour, and scoring adds those tallies to
 * territory. Territory comes from an integer map seeded with ±128 per stone, spread by dilation
 * passes and then shrunk by erosion passes.
 */
using System;
using System.Collections.Generic;

namespace BrariRa.Go
{
	public class FreePlayGoban : Goban
	{
		/// <summary>
		/// Full komi is added only when the board size equals this value; any other size gives
		/// White 0.5 instead.
		/// </summary>
		private const int KOMI_SIZE = 19;
		private const float KOMI = 7.5f;
		/// <summary>
		/// Scoring runs all dilation passes first, then all erosion passes.
		/// </summary>
		private const int dilations = 5;
		private const int erosions = 21;

		public FreePlayGoban ()
		{
			EmptyBoard ();
		}

		public FreePlayGoban (int size) : base (size)
		{
			EmptyBoard ();
		}

		/// <summary>
		/// Board coordinates are 1-based, running from 1 to size inclusive on both axes.
		/// </summary>
		private void EmptyBoard ()
		{
			for (int x = 1; x <= size; x++) {
				for (int z = 1; z <= size; z++) {
					this [new BoardLocation (x, z)] = IntersectionState.Empty;
				}
			}
		}

		/// <summary>
		/// Plays a capture sound only for a legal move that removed stones, with a different sound
		/// for one stone than for several.
		/// </summary>
		public override MoveResult PlaceStone (BoardLocation location, StoneColor stone)
		{
			int kills;
			MoveResult moveResult = PlaceStone (location, stone, out kills);

			if (moveResult == MoveResult.LegalMove) {
				if (kills == 1) {
					SoundManager.Instance.PlayFX (SoundFX.StoneCapture);
				} else if (kills > 1) {
					SoundManager.Instance.PlayFX (SoundFX.MultiStoneKill);
				}
			}

			return moveResult;
		}
		
		/// <summary>
		/// Order matters: occupancy check, placement, captures, then the suicide test, so a move
		/// that captures gains liberties before it is judged.
		/// </summary>
		public MoveResult PlaceStone (BoardLocation location, StoneColor stone, out int kills)
		{
			kills = 0;
			
			if (this [location] != IntersectionState.Empty) {
				return MoveResult.SpaceOccupied;
			}
			
			try {
				this [location] = new IntersectionState (stone);
			} catch (IndexOutOfRangeException) {
				return MoveResult.SpaceNotOnBoard;
			}

		    // Capture is tested after the new stone is placed, so it counts as filling the last
		    // liberty. A group touching the new stone on several sides is removed only once,
		    // because its stones are already empty when the later neighbours are checked.
		    foreach (BoardLocation neighbor in GetNeighbors(location)) {
		        if (this[neighbor].IsOccupied && this[neighbor].StoneColor != stone) {
		            //Kill the formation if all the liberties of the formation
		            // will be filled with this stone played

		            if (GetLiberties(neighbor).Count == 0) {
		                // Stones are counted before removal, since enumerating from an emptied
		                // point yields nothing.
		                kills += EnumerateFormation(neighbor).Count;
		                KillFormation(neighbor, stone);
		            }
		        }
		    }

		    if (kills == 0) {
				//Disallow suicide
				if (GetLiberties (location).Count == 0) {
					// Undoes the placement so a rejected suicide leaves the board unchanged.
					this[location] = IntersectionState.Empty;
					return MoveResult.Suicide;
				}
			}

			return MoveResult.LegalMove;
		}

		/// <summary>
		/// Without turn tracking, a pass changes nothing.
		/// </summary>
		public override MoveResult Pass ()
		{
			return MoveResult.LegalMove;
		}

		/// <summary>
		/// Copies the group into an array and reports the state at the location; an empty location
		/// gives an empty array.
		/// </summary>
		public override BoardLocation[] GetFormation (BoardLocation location, out IntersectionState intersectionState)
		{
			ICollection<BoardLocation> formationStones = EnumerateFormation (location);
			BoardLocation[] formation = new BoardLocation[formationStones.Count];

			int i = 0;
			foreach (BoardLocation formationLocation in formationStones) {
				formation [i] = formationLocation;
				i++;
			}

			intersectionState = this [location];

			return formation;
		}

		/// <summary>
		/// Credits the colour opposite the group's colour with one capture per removed stone; an
		/// empty location does nothing.
		/// </summary>
		public override void KillFormation (BoardLocation location)
		{
			ICollection<BoardLocation> formationStones = EnumerateFormation (location);
			IntersectionState intersectionState = this [location];
			StoneColor attackingColor = (intersectionState.StoneColor == StoneColor.White) ? StoneColor.Black : StoneColor.White;

			if (intersectionState == IntersectionState.Empty) {
				return;
			}
			
			foreach (BoardLocation formationLocation in formationStones) {
				this [formationLocation] = IntersectionState.Empty;

				if (!captures.ContainsKey (attackingColor)) {
					captures.Add (attackingColor, 0);
				}
	
				captures [attackingColor]++;
			}
		}

		/// <summary>
		/// Map cell [i, j] corresponds to BoardLocation (i+1, j+1); Black is positive and White
		/// negative. Only cells with magnitude strictly between 0 and 40 count as territory. A
		/// stone starts at 128, and erosion removes at most 4 per pass, 84 over 21 passes, so a
		/// stone stays at 44 or more and is never counted. An empty point gains at most 4 per
		/// dilation pass, 20 over 5 passes, so it stays below 40.
		/// </summary>
		public override Dictionary<BoardLocation, IntersectionState> ScoreBoard (out float white, out float black)
		{
			int[,] bouzyMap = new int[size, size];
			BoardLocation location = new BoardLocation (1, 1);
			
			for (int i = 0; i < size; i++) {
				for (int j = 0; j < size; j++) {
					location = new BoardLocation (i + 1, j + 1);
					
					if (this [location].IsOccupied && (this [location].StoneColor == StoneColor.White)) {
						bouzyMap [i, j] = -128;
						
					} else if (this [location].IsOccupied && (this [location].StoneColor == StoneColor.Black)) {
						bouzyMap [i, j] = 128;

					} else {
						bouzyMap [i, j] = 0;
					}
				}
			}
			
			for (int d = 0; d < dilations; d++) {
				BouzyDilate (bouzyMap);
			}
			
			for (int r = 0; r < erosions; r++) {
				BouzyErode (bouzyMap);
			}
			
			white = 0;
			black = 0;

			Dictionary<BoardLocation, IntersectionState> score = new Dictionary<BoardLocation, IntersectionState> (size * size);
			
			for (int i = 0; i < size; i++) {
				for (int j = 0; j < size; j++) {
					if (bouzyMap [i, j] > 0 && bouzyMap [i, j] < 40) {
						score.Add(new BoardLocation(i+1, j+1), IntersectionState.Black);
						black++;
					} else if (bouzyMap[i, j] < 0 && bouzyMap[i, j] > -40) {
						score.Add(new BoardLocation(i+1, j+1), IntersectionState.White);
						white++;
					} else {
						score.Add(new BoardLocation(i+1, j+1), IntersectionState.Empty);
					}
				}
			}

			// Each side's score is territory plus the captures recorded under its colour.
			if (captures.ContainsKey(StoneColor.White)) {
				white += captures[StoneColor.White];
			}
			
			if (captures.ContainsKey(StoneColor.Black)) {
				black += captures[StoneColor.Black];
			}

			if (size == KOMI_SIZE) {
				white += KOMI;
			} else {
				white += 0.5f;
			}
			
			return score;
		}

		/// <summary>
		/// Reads from a snapshot so that changes made during a pass do not feed later cells of the
		/// same pass. The White test runs first; a zero cell with no coloured neighbours passes it
		/// with a count of 0 and stays at zero. Example: an empty cell with two Black neighbours
		/// fails the White test and gains 2.
		/// </summary>
		private void BouzyDilate (int[,] bouzyMap)
		{
			int[,] previousMap = (int[,])bouzyMap.Clone ();
			for (int i = 0; i < size; i++) {
				for (int j = 0; j < size; j++) {
					int dilation = 0;
					
					if (BouzyCanDilate (previousMap, i, j, StoneColor.White, out dilation)) {
						bouzyMap [i, j] -= dilation;
					} else {
						if (BouzyCanDilate (previousMap, i, j, StoneColor.Black, out dilation)) {
							bouzyMap [i, j] += dilation;
						}
					}
				}
			}
		}
		
		/// <summary>
		/// Fails if the cell has the opposite sign or any in-bounds orthogonal neighbour does.
		/// Otherwise it succeeds with the number of same-sign neighbours; off-board neighbours are
		/// skipped.
		/// </summary>
		private bool BouzyCanDilate (int[,] bouzyMap, int i, int j, StoneColor forColor, out int dilation)
		{
			dilation = 0;
			
			if (bouzyMap [i, j] < 0 && forColor == StoneColor.Black) {
				return false;
			} else if (bouzyMap [i, j] > 0 && forColor == StoneColor.White) {
				return false;
			}
			
			//i-1
			if ((i - 1) >= 0) {
				if (forColor == StoneColor.Black) {
					if (bouzyMap[i - 1, j] < 0) {
						return false;
					} else if (bouzyMap [i - 1, j] > 0) {
						dilation++;
					}
				}
				if (forColor == StoneColor.White) {
					if (bouzyMap[i - 1, j] > 0) {
						return false;
					} else if (bouzyMap [i - 1, j] < 0) {
						dilation++;
					}
				}
			}
			//i+1
			if ((i + 1) < size) {
				if (forColor == StoneColor.Black) {
					if (bouzyMap[i + 1, j] < 0) {
						return false;
					} else if (bouzyMap [i + 1, j] > 0) {
						dilation++;
					}
				}
				if (forColor == StoneColor.White) {
					if (bouzyMap[i + 1, j] > 0) {
						return false;
					} else if (bouzyMap [i + 1, j] < 0) {
						dilation++;
					}
				}
			}
			//j-1
			if ((j - 1) >= 0) {
				if (forColor == StoneColor.Black) {
					if (bouzyMap[i, j - 1] < 0) {
						return false;
					} else if (bouzyMap [i, j - 1] > 0) {
						dilation++;
					}
				}
				if (forColor == StoneColor.White) {
					if (bouzyMap[i, j - 1] > 0) {
						return false;
					} else if (bouzyMap [i, j - 1] < 0) {
						dilation++;
					}
				}
			}
			//j+1
			if ((j + 1) < size) {
				if (forColor == StoneColor.Black) {
					if (bouzyMap[i, j + 1] < 0) {
						return false;
					} else if (bouzyMap [i, j + 1] > 0) {
						dilation++;
					}
				}
				if (forColor == StoneColor.White) {
					if (bouzyMap[i, j + 1] > 0) {
						return false;
					} else if (bouzyMap [i, j + 1] < 0) {
						dilation++;
					}
				}
			}
			
			
			return true;
		}
		
		/// <summary>
		/// Requires the cell to have this colour's sign strictly. It counts in-bounds neighbours
		/// that are zero or of the opposite sign, so cells on the board edge erode more slowly.
		/// </summary>
		private bool BouzyCanErode (int[,] bouzyMap, int i, int j, StoneColor forColor, out int erosion)
		{
			erosion = 0;
			
			if (bouzyMap [i, j] <= 0 && forColor == StoneColor.Black) {
				return false;
			} else if (bouzyMap [i, j] >= 0 && forColor == StoneColor.White) {
				return false;
			}
			
			//i-1
			if ((i - 1) >= 0) {
				if (forColor == StoneColor.Black && bouzyMap [i - 1, j] <= 0) {
					erosion++;
				}
				if (forColor == StoneColor.White && bouzyMap [i - 1, j] >= 0) {
					erosion++;
				}
			}
			//i+1
			if ((i + 1) < size) {
				if (forColor == StoneColor.Black && bouzyMap [i + 1, j] <= 0) {
					erosion++;
				}
				if (forColor == StoneColor.White && bouzyMap [i + 1, j] >= 0) {
					erosion++;
				}
			}
			//j-1
			if ((j - 1) >= 0) {
				if (forColor == StoneColor.Black && bouzyMap [i, j - 1] <= 0) {
					erosion++;
				}
				if (forColor == StoneColor.White && bouzyMap [i, j - 1] >= 0) {
					erosion++;
				}
			}
			//j+1
			if ((j + 1) < size) {
				if (forColor == StoneColor.Black && bouzyMap [i, j + 1] <= 0) {
					erosion++;
				}
				if (forColor == StoneColor.White && bouzyMap [i, j + 1] >= 0) {
					erosion++;
				}
			}
			
			
			return true;
		}
		
		/// <summary>
		/// Moves each signed cell toward zero by its erosion count and clamps at zero, so erosion
		/// never flips a sign. Because the sign tests are strict, at most one branch applies to a
		/// cell. Example: Black value 3 with two non-positive neighbours becomes 1.
		/// </summary>
		private void BouzyErode (int[,] bouzyMap)
		{
			int[,] previousMap = (int[,])bouzyMap.Clone ();
			for (int i = 0; i < size; i++) {
				for (int j = 0; j < size; j++) {
					int erosion = 0;
					
					if (BouzyCanErode (previousMap, i, j, StoneColor.White, out erosion)) {
						bouzyMap [i, j] += erosion;
						if (bouzyMap [i, j] > 0) {
							bouzyMap [i, j] = 0;
						}
					}
					
					if (BouzyCanErode (previousMap, i, j, StoneColor.Black, out erosion)) {
						bouzyMap [i, j] -= erosion;
						if (bouzyMap [i, j] < 0) {
							bouzyMap [i, j] = 0;
						}
					}
				}
			}
		}

		/// <summary>
		/// Used during a move: the caller supplies the mover's colour, which is credited with one
		/// capture per removed stone.
		/// </summary>
		private void KillFormation (BoardLocation formationStoneLocation, StoneColor attackingColor)
		{
			if (!this [formationStoneLocation].IsOccupied) {
				return;
			}

            ICollection<BoardLocation> formationStones = EnumerateFormation(formationStoneLocation);

			foreach (BoardLocation item in formationStones) {
				this [item] = IntersectionState.Empty;

				if (!captures.ContainsKey (attackingColor)) {
					captures.Add (attackingColor, 0);
				}

				captures [attackingColor]++;
			}
		}

		/// <summary>
		/// Liberties shared by several stones are counted once. The suicide check calls this after
		/// the stone is placed, so the location is occupied and its group is non-empty.
		/// </summary>
		private ICollection<BoardLocation> GetLiberties (BoardLocation formationStoneLocation)
		{
			ICollection<BoardLocation> formationStones = EnumerateFormation (formationStoneLocation);
			List<BoardLocation> liberties = new List<BoardLocation> (formationStones.Count * 2);

		    foreach (BoardLocation formationStone in formationStones) {
		        foreach (BoardLocation neighbor in GetNeighbors(formationStone)) {
		            if (!this[neighbor].IsOccupied) {
		                if (!liberties.Contains(neighbor)) {
		                    liberties.Add(neighbor);
		                }
		            }
		        }
		    }

		    liberties.TrimExcess ();

			return liberties;
		}

		/// <summary>
		/// Performs a flood fill in which the list doubles as a queue: index i trails the appended
		/// neighbours, and the Contains check stops revisits, so the walk ends once every connected
		/// stone of the same colour has been added.
		/// </summary>
		private ICollection<BoardLocation> EnumerateFormation (BoardLocation formationStoneLocation)
		{
			IntersectionState intersectionState = this [formationStoneLocation];
			List<BoardLocation> formation = new List<BoardLocation> (10);

			BoardLocation location = formationStoneLocation;
			int i = 0;

			if (!intersectionState.IsOccupied) {
				return formation;
			}

			StoneColor color = intersectionState.StoneColor;

			formation.Add (formationStoneLocation);
			for (; i < formation.Count; i++) {
				location = formation [i];

			    foreach (BoardLocation neighbor in GetNeighbors(location)) {
			        if (this[neighbor].IsOccupied && (this[neighbor].StoneColor == color)) {
			            if (!formation.Contains(neighbor)) {
			                formation.Add(neighbor);
			            }
			        }
			    }
			}

			formation.TrimExcess ();

			return formation;
		}		
	}
}
