/*
 * Runs the dead-stone marking phase after play ends. Its own ActionPerformed handler, added next
 * to the base class one, toggles whole formations in a list of marked locations and mirrors that
 * list to the board renderer. A pass with no toggle earlier in the same turn is a clean pass. Once
 * one clean pass has occurred, the next clean pass removes the marked formations, scores the board
 * and ends in GameOverState. The timer text is handed over and frozen.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace BrariRa.Go
{
    /// <summary>
    /// Represents the state of the game in which  both players are no longer actively playing yet
    /// still select/deselect dead stone formations until they agree on a scoring.
    /// </summary>
    public class ScoringState : PlayingStateBase
    {
        /// <summary>
        /// currentPlayerActed records a toggle during the current turn; lastPlayerPassed is set by
        /// the first clean pass and never cleared afterwards.
        /// </summary>
        private bool currentPlayerActed, lastPlayerPassed;

        /// <summary>
        /// Flat list of every location in every formation currently marked dead.
        /// </summary>
        private List<BoardLocation> stonesMarkedDead = new List<BoardLocation>();

        public ScoringState(Goban goban, Player playerOne, Player playerTwo, GoNetwork net, Camera currentCamera,
            string timerMessage)
            : base(goban, playerOne, playerTwo, net, StateType.Scoring, currentCamera)
        {
            playerOne.ActionPerformed += new PlayerActionHandler(PlayerActionPerformed);
            playerTwo.ActionPerformed += new PlayerActionHandler(PlayerActionPerformed);

            this.timerMessage = timerMessage;
        }

        /// <summary>
        /// The timer message is carried over from the playing state and stays fixed while scoring,
        /// so we overide this method
        /// </summary>
        protected override void UpdateGameTimer()
        {

        }

        private void PlayerActionPerformed(PlayerAction playerAction)
        {
            if (playerAction.ActionType == ActionType.CursorMovement)
            {
                if (this.centerOnCursor)
                {
                    this.UpdateCamera();
                }
            }

            if (playerAction.ActionType == ActionType.Pass)
            {
                // A pass after a toggle only hands the turn over and does not count toward ending.
                if (!this.currentPlayerActed)
                {
                    if (this.lastPlayerPassed)
                    {
                        // This is the 2nd pass, so we're done scoring, so end state.
                        KillMarkedFormations();
                        float whiteScore, blackScore;
                        this.goban.ScoreBoard(out whiteScore, out blackScore);
                        EndState(new GameOverState(blackScore,
                            whiteScore,
                            this.playerOne,
                            this.playerTwo,
                            this.net));
                    }

                    this.lastPlayerPassed = true;
                }

                // Runs even after EndState, so the ending pass also flips the turn and updates the
                // camera.
                this.currentPlayerActed = false;
                this.IsBlackTurn = !this.IsBlackTurn;
                this.UpdateCamera();

                //reset the turn timer
                this.elapsedTurnTime = TimeSpan.Zero;
            }
            else if (playerAction.ActionType == ActionType.ToggleDead)
            {
                IntersectionState intersection;
                BoardLocation[] formation = this.goban.GetFormation(playerAction.Player.CursorLocation,
                    out intersection);

                // An empty formation means nothing to toggle, so no sound plays and the turn isn't
                // counted as acted.
                if (formation.Length != 0)
                {
                    SoundManager.Instance.PlayFX(SoundFX.FormationSelection);

                    this.ToggleFormation(formation);
                    this.currentPlayerActed = true;
                }
            }
        }

        private void KillMarkedFormations()
        {
            // Each round takes the first marked location, kills its formation and removes all of
            // that formation's locations, so the loop moves one formation at a time until the list
            // is empty.
            while (this.stonesMarkedDead.Count > 0)
            {
                IntersectionState intersection;
                // The formation is fetched before KillFormation so its locations are known for
                // removal from the list.
                BoardLocation[] formation = this.goban.GetFormation(this.stonesMarkedDead[0], out intersection);
                this.goban.KillFormation(this.stonesMarkedDead[0]);

                foreach (BoardLocation selection in formation)
                {
                    this.stonesMarkedDead.Remove(selection);
                }
            }
        }

        private void ToggleFormation(BoardLocation[] formation)
        {
            // The first location decides for the whole formation: a marked formation is unmarked
            // entirely and any other is added entirely. The caller passes only non-empty arrays.
            if (this.stonesMarkedDead.Contains(formation[0]))
            {
                foreach (BoardLocation item in formation)
                {
                    this.stonesMarkedDead.Remove(item);
                }
            }
            else
            {
                foreach (BoardLocation item in formation)
                {
                    this.stonesMarkedDead.Add(item);
                }
            }

            // Marks are rebuilt from the full list rather than adjusted, so the renderer matches
            // stonesMarkedDead after each toggle.
            this.boardRenderer.ClearMarks();
            this.boardRenderer.MarkStones(this.stonesMarkedDead.ToArray(), MarkType.Dead);
        }

        /// <summary>
        /// Removes the handlers this class added in its constructor.
        /// </summary>
        protected override void OnDispose()
        {
            this.playerOne.ActionPerformed -= new PlayerActionHandler(PlayerActionPerformed);
            this.playerTwo.ActionPerformed -= new PlayerActionHandler(PlayerActionPerformed);
        }
    }
}
