/*
 * Carries the kind of action and the acting player to ActionPerformed handlers.
 */
using Microsoft.Xna.Framework;

namespace BrariRa.Go
{
    public class PlayerAction
    {
        public ActionType ActionType;
        public Player Player;
        
        public PlayerAction(ActionType actionType, Player player)
        {
            ActionType = actionType;
            Player = player;
        }
    }
}
