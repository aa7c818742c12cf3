// Stand-in for XNA's Microsoft.Xna.Framework.GamerServices.GamerServicesComponent: in-process, no Xbox Live.
// Its Update calls Guide.Update, which completes a shown message box and delivers accepted invites.
// Its game's GraphicsDevice is used for the blank gamer pictures.
using Microsoft.Xna.Framework.Graphics;

namespace Microsoft.Xna.Framework.GamerServices
{
    /// <summary>
    /// Drives the Guide and game invites once per game update.
    /// </summary>
    public class GamerServicesComponent : GameComponent
    {
        private static GamerServicesComponent current;

        public GamerServicesComponent(Game game)
            : base(game)
        {
            current = this;
        }

        /// <summary>
        /// Completes the shown message box and raises NetworkSession.InviteAccepted for accepted invites.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            Guide.Update();
            base.Update(gameTime);
        }

        protected override void Dispose(bool disposing)
        {
            if (current == this)
                current = null;
            base.Dispose(disposing);
        }

        /// <summary>
        /// The graphics device of the latest component's game, or null when there is none yet.
        /// </summary>
        internal static GraphicsDevice CurrentGraphicsDevice
        {
            get
            {
                if (current == null || current.Game == null)
                    return null;

                IGraphicsDeviceService service = current.Game.Services.GetService(typeof(IGraphicsDeviceService)) as IGraphicsDeviceService;
                if (service == null || service.GraphicsDevice == null || service.GraphicsDevice.IsDisposed)
                    return null;
                return service.GraphicsDevice;
            }
        }
    }
}
