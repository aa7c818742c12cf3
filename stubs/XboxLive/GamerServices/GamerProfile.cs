// Stand-in for XNA's Microsoft.Xna.Framework.GamerServices.GamerProfile: in-process, no Xbox Live.
using System;
using System.Globalization;
using Microsoft.Xna.Framework.Graphics;

namespace Microsoft.Xna.Framework.GamerServices
{
    /// <summary>
    /// A gamer's profile, with fixed plain values.
    /// </summary>
    public class GamerProfile
    {
        private const int PictureSize = 64;

        private static Texture2D blankPicture;
        private static RegionInfo region;
        private static bool regionLookedUp;

        internal GamerProfile()
        {
        }

        /// <summary>
        /// A blank grey 64x64 picture made with the GraphicsDevice of the game that has the
        /// GamerServicesComponent; null when there is no such component or device yet.
        /// </summary>
        public Texture2D GamerPicture
        {
            get
            {
                GraphicsDevice device = GamerServicesComponent.CurrentGraphicsDevice;
                if (device == null)
                    return null;

                if (blankPicture == null || blankPicture.IsDisposed || blankPicture.GraphicsDevice != device)
                {
                    Color[] pixels = new Color[PictureSize * PictureSize];
                    for (int i = 0; i < pixels.Length; i++)
                        pixels[i] = Color.Gray;

                    blankPicture = new Texture2D(device, PictureSize, PictureSize);
                    blankPicture.SetData(pixels);
                }
                return blankPicture;
            }
        }

        /// <summary>
        /// Always 4 (out of 5).
        /// </summary>
        public float Reputation
        {
            get { return 4f; }
        }

        /// <summary>
        /// The United States, or null where the system has no region data.
        /// </summary>
        public RegionInfo Region
        {
            get
            {
                if (!regionLookedUp)
                {
                    regionLookedUp = true;
                    try
                    {
                        region = new RegionInfo("US");
                    }
                    catch (ArgumentException)
                    {
                        region = null;
                    }
                }
                return region;
            }
        }

        /// <summary>
        /// Always Recreation.
        /// </summary>
        public GamerZone GamerZone
        {
            get { return GamerZone.Recreation; }
        }
    }
}
