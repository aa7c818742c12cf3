/*
 * Drives the opponent from actions received through GoNetwork. Each Update takes one action and
 * re-raises it as this player's action, and the GoNetwork SomeoneLeft event is turned into a
 * disconnect. The gamertag and picture are copied from GoNetwork when the player is created.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;

namespace BrariRa.Go
{
    public class RemoteHumanPlayer : Player
    {
        public RemoteHumanPlayer(StoneColor stoneColor)
            : base(stoneColor)
        {
            GoNetwork.Instance.SomeoneLeft += Disconnect;
            gamerTag = GoNetwork.Instance.RemoteGamerTag;
            gamerPicture = GoNetwork.Instance.RemoteGamerPicture;
        }

        public override bool Update(GameTime gameTime, StateType stateType)
        {
            NetworkAction action = GoNetwork.Instance.GetAction();

            // Update always returns false. When nothing is pending, it returns early.
            if (action.type == ActionType.NoAction)
            {
                return false;
            }

            // Each action is checked against this player's stone color before it is applied, so a
            // mismatched action stops play with an exception instead of moving the wrong side.
            if (action.color != StoneColor)
            {
                throw new Exception("Desync: wrong network player acting");
            }

            if (action.type == ActionType.CursorMovement)
            {
                // Only cursor movement carries data, and its location is stored before listeners
                // are told.
                CursorLocation = action.location;
                OnActionPerformed(ActionType.CursorMovement);
            }
            else if (action.type == ActionType.StonePlacement)
            {
                OnActionPerformed(ActionType.StonePlacement);
            }
            else if (action.type == ActionType.Pass)
            {
                OnActionPerformed(ActionType.Pass);
            }
            else if (action.type == ActionType.ToggleDead)
            {
                OnActionPerformed(ActionType.ToggleDead);
            }

            return false;
        }

        private void Disconnect(object sender, EventArgs e)
        {
            OnDisconnected();
        }

        /// <summary>
        /// Unsubscribes first, so a later SomeoneLeft no longer reaches this player, then disposes
        /// GoNetwork if a session is still open.
        /// </summary>
        public override void Dispose()
        {
            GoNetwork.Instance.SomeoneLeft -= Disconnect;
            if (GoNetwork.Instance.IsInSession)
            {
                GoNetwork.Instance.Dispose();
            }
        }
    }
}
