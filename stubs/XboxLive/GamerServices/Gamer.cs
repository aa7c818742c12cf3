// Stand-in for XNA's Microsoft.Xna.Framework.GamerServices.Gamer: in-process, no Xbox Live.
namespace Microsoft.Xna.Framework.GamerServices
{
    /// <summary>
    /// Any gamer: signed in, in a network session, or a friend.
    /// </summary>
    public abstract class Gamer
    {
        internal Gamer()
        {
        }

        /// <summary>
        /// The gamers signed in on this machine (at a PlayerIndex), ordered by PlayerIndex.
        /// </summary>
        public static SignedInGamerCollection SignedInGamers
        {
            get { return SignedInGamer.ThisMachine; }
        }

        /// <summary>
        /// The gamer's name.
        /// </summary>
        public string Gamertag
        {
            get { return Identity.Tag; }
        }

        /// <summary>
        /// The gamer's profile.
        /// </summary>
        public GamerProfile GetProfile()
        {
            return Identity.Profile;
        }

        public override string ToString()
        {
            return Gamertag;
        }

        /// <summary>
        /// The signed-in gamer this object stands for.
        /// </summary>
        internal abstract SignedInGamer Identity { get; }
    }
}
