/*
 * Progress record for one GetMatch call, which the matchmaker updates as the search runs.
 */
using Microsoft.Xna.Framework.Net;

namespace BrariRa.Matchmaking
{
    public class MatchProgress
    {
        public MatchStatus Status;
        public NetworkSession Session;
    }
}
