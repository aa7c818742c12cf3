/*
 * Stages of a match search, reported through MatchProgress.Status.
 */
namespace BrariRa.Matchmaking
{
    public enum MatchStatus
    {
        Waiting,
        Matched,
        LookingForLobby,
        Error,
        UserCancelled
    }

}
