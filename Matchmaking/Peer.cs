/*
 * Snapshot of a remote lobby gamer, built when its first data dump arrives: profile and gamertag
 * from the gamer, its session Id for lookups, and its match data.
 */
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.GamerServices;

namespace BrariRa.Matchmaking
{
    public class Peer
    {
        public readonly GamerProfile Profile;
        public readonly string Gamertag;
        public readonly int[] MatchData;
        internal readonly byte Id;

        public Peer(Gamer gamer, byte id, int[] matchData)
        {
            Profile = gamer.GetProfile();
            Gamertag = gamer.Gamertag;
            MatchData = matchData;
            Id = id;
        }
    }
}
