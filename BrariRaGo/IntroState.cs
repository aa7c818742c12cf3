/*
 * Plays a timed logo intro and then ends itself. The constructor puts textured square geometry
 * into vertex and index buffers and builds fixed camera matrices. OnUpdate spins the logo about
 * the vertical axis at a steadily slowing rate for tf seconds, then holds it still. From
 * BEGIN_FADE_TIME it swaps to the composite logo, plays a sound once and fades the opacity, and at
 * END_STATE_TIME it ends the state. OnRender loads the custom effect on its first call, draws the
 * logo square with the current rotation, texture and opacity, and overlays two centred text lines.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;


namespace BrariRa.Go
{
    public class IntroState : GameState
    {
        #region Constants

        public const string COPYRIGHT_TEXT = "Copyright 2009 Pinecone Games";
        public const string URL_TEXT = "www.pinecone-games.example";
        /// <summary>
        /// Length of the spin phase, in seconds.
        /// </summary>
        private const float tf = 4.0f;

        /// <summary>
        /// With tf = 4, the logo holds still from 4.0 to 4.4 s, fades from 4.4 s, and the state
        /// ends after 6.4 s.
        /// </summary>
        private const float BEGIN_FADE_TIME = tf + 0.4f;
        private const float END_STATE_TIME = tf + 2.4f;
        #endregion

        #region Fields

        private Effect effect;

        private int[] indices;
        private VertexPositionNormalTexture[] vertices;
        private VertexBuffer vertexBuffer;
        private IndexBuffer indexBuffer;
        private Texture2D logo;
        private VertexDeclaration vertexDeclaration;
        private Matrix world;
        private Matrix view;
        private Matrix projection;
        private Texture2D compositeLogo;
        /// <summary>
        /// The angular speed starts at omega0 = 4π rad/s (two turns per second) and falls by alpha
        /// each second. At t = 4 it is 4π - 3π = π rad/s, and the total spin is 16π - 6π = 10π,
        /// about five turns.
        /// </summary>
        private float omega0 = 4 * (float)Math.PI;
        private float alpha = 3 * (float)Math.PI / 4;
        private float theta = 0;
        private float opacity = 1;
        /// <summary>
        /// Opacity lost per second once fading starts. From 1 it reaches zero about 1.1 s later,
        /// around 5.5 s.
        /// </summary>
        private float fadeRate = 0.9f;
        private SpriteFont copyrightFont;
        private Rectangle displayRect;
        private Color backgroundColor = Color.White;
        private bool reticleSoundPlayed;
        private TimeSpan elapsedTime = TimeSpan.Zero;
        private float scale;
        private bool whooshingPlayed = false;
        /// <summary>
        /// Set by OnRender after its one-time effect and texture load.
        /// </summary>
        private bool isLoaded = false;
        #endregion

        #region Construction

        ///<summary>
        /// Creates a new IntroState object
        ///</summary>
        public IntroState()
            : base(Flags.CreateContentManager)
        {
            // Placeholder only; OnRender disposes it and replaces it with the loaded "introEffect"
            // before it is first used.
            effect = new BasicEffect(GraphicsDevice);

            // Each group of six indices makes one square from two triangles. For the first square,
            // vertex 0 is top-left, 1 top-right, 2 bottom-left and 3 bottom-right, giving
            // triangles 0-1-3 and 0-3-2.
            indices = new int[] { 0, 1, 3, 0, 3, 2, 4, 5, 7, 4, 7, 6 };

            // Texture coordinates map (0,0) to each square's top-left corner, so the image appears
            // upright facing +Z.
            vertices = new VertexPositionNormalTexture[8];
            vertices[0] = new VertexPositionNormalTexture(
                new Vector3(-1.0f, 1.0f, 0),
                new Vector3(0, 0, 1),
                new Vector2(0, 0));
            vertices[1] = new VertexPositionNormalTexture(
                new Vector3(1.0f, 1.0f, 0),
                new Vector3(0, 0, 1),
                new Vector2(1, 0));
            vertices[2] = new VertexPositionNormalTexture(
                new Vector3(-1.0f, -1.0f, 0),
                new Vector3(0, 0, 1),
                new Vector2(0, 1));
            vertices[3] = new VertexPositionNormalTexture(
                new Vector3(1.0f, -1.0f, 0),
                new Vector3(0, 0, 1),
                new Vector2(1, 1));
            // Vertices 4–7 form a second square, ten times wider, set back at z = -3.
            vertices[4] = new VertexPositionNormalTexture(
                new Vector3(-10.0f, 10.0f, -3.0f),
                new Vector3(0, 0, 1),
                new Vector2(0, 0));
            vertices[5] = new VertexPositionNormalTexture(
                new Vector3(10.0f, 10.0f, -3.0f),
                new Vector3(0, 0, 1),
                new Vector2(1, 0));
            vertices[6] = new VertexPositionNormalTexture(
                new Vector3(-10.0f, -10.0f, -3.0f),
                new Vector3(0, 0, 1),
                new Vector2(0, 1));
            vertices[7] = new VertexPositionNormalTexture(
                new Vector3(10.0f, -10.0f, -3.0f),
                new Vector3(0, 0, 1),
                new Vector2(1, 1));

            vertexDeclaration = VertexPositionNormalTexture.VertexDeclaration;

            vertexBuffer = new VertexBuffer(GraphicsDevice,
                vertexDeclaration, vertices.Length,
                BufferUsage.None);
            vertexBuffer.SetData<VertexPositionNormalTexture>(vertices);

            indexBuffer = new IndexBuffer(GraphicsDevice,
                IndexElementSize.ThirtyTwoBits,
                indices.Length,
                BufferUsage.None);
            indexBuffer.SetData<int>(indices);

            world = Matrix.Identity;

            // The camera sits at (0,0,5) looking toward (0,0,-1) with +Y up, so the 2x2 square at
            // z = 0 faces it head-on.
            view = Matrix.CreateLookAt(5 * Vector3.UnitZ, Vector3.Forward,
                     Vector3.Up);
            // A 45° field of view with near and far planes at 0.1 and 40 takes in both squares'
            // depths.
            projection = Matrix.CreatePerspectiveFieldOfView(MathHelper.PiOver4,
                GraphicsDevice.Viewport.AspectRatio,
                0.1f,
                40.0f);

            // Shown in place of the "logo" texture once fading begins.
            compositeLogo = Content.Load<Texture2D>("logo_ret");
            copyrightFont = FontManager.GetFont(FontType.Copyright);
            scale = FontManager.GetScale(FontScales.Regular, copyrightFont);
            displayRect = ViewRect;
        }
        #endregion

        protected override void OnUpdate(GameTime gameTime)
        {
            // Total time since the intro started; it drives every phase below.
            elapsedTime += gameTime.ElapsedGameTime;
            
            if (!whooshingPlayed)
            {
                SoundManager.Instance.PlayFX(SoundFX.IntroWhooshing);
                whooshingPlayed = true;
            }

            // Per-frame Euler step: the angle grows by the current speed (omega0 - alpha·t) times
            // the frame time. After tf the angle is forced to 0, so the logo ends facing the
            // camera.
            if (elapsedTime.TotalSeconds < tf)
            {
                theta += (omega0 - alpha * (float)elapsedTime.TotalSeconds)
                    * (float)gameTime.ElapsedGameTime.TotalSeconds;
                // Keeps theta within one turn; subtracting 2π does not change the resulting
                // rotation.
                if (theta > 2 * MathHelper.Pi) theta -= 2 * MathHelper.Pi;
            }
            else theta = 0;
            // The sound plays only once, guarded by the flag, even though this block runs every
            // frame during the fade.
            if (elapsedTime.TotalSeconds > BEGIN_FADE_TIME)
            {
                logo = compositeLogo;

                if (!reticleSoundPlayed)
                {
                    reticleSoundPlayed = true;
                    SoundManager.Instance.PlayFX(SoundFX.IntroReticle);
                }

                // Opacity is reduced by frame time, so the fade speed does not depend on frame
                // rate. The value is passed to the shader unchanged.
                opacity -= (float)(gameTime.ElapsedGameTime.TotalSeconds)
                    * fadeRate;
            }

            // Rebuilt every update from theta, so the stored angle fully decides the logo's
            // orientation.
            world = Matrix.CreateRotationY(theta);

            // A strict greater-than, so the state ends on the first update after 6.4 s.
            if (elapsedTime.TotalSeconds > END_STATE_TIME) EndState();
        }

        protected override void OnRender()
        {
            // Runs once: it loads the starting logo texture and the custom effect, and sets the
            // parameters that never change. Every parameter name used here and below must exist in
            // "introEffect".
            if( !isLoaded )
            {
                logo = Content.Load<Texture2D>("logo");
                effect.Dispose();
                effect = Content.Load<Effect>("introEffect");
                effect.Parameters["Projection"].SetValue(projection);
                effect.Parameters["View"].SetValue(view);
                effect.Parameters["backgroundColor"].SetValue(backgroundColor.ToVector4());

                isLoaded = true;
            }

            // Culling is off so the back face still shows while the square spins.
            // Non-premultiplied blending lets the "alpha" opacity fade against the background.
            GraphicsDevice.RasterizerState = RasterizerState.CullNone;
            GraphicsDevice.BlendState = BlendState.NonPremultiplied;
            GraphicsDevice.SetVertexBuffer(vertexBuffer);
            GraphicsDevice.Indices = indexBuffer;
            GraphicsDevice.Clear(backgroundColor);
            GraphicsDevice.DepthStencilState = DepthStencilState.None;

            // These three values change over time, so they are set again every frame.
            effect.Parameters["World"].SetValue(world);
            effect.Parameters["tex"].SetValue(logo);
            effect.Parameters["alpha"].SetValue(opacity);

            foreach (EffectPass pass in effect.CurrentTechnique.Passes)
            {
                pass.Apply();
                // Draws two triangles from index 0 using vertices 0–3, which is the first square
                // only.
                GraphicsDevice.DrawIndexedPrimitives(PrimitiveType.TriangleList,
                    0, 0, 4, 0, 2);
            }
            
            SpriteBatch.Begin();
            {
                Vector2 copyrightSize = copyrightFont.MeasureString(COPYRIGHT_TEXT);

                {
                    // Centres the line: half the view width minus half the scaled text width. For
                    // example, 1280/2 - 400·0.8/2 = 480. The width is halved with integer
                    // division.
                    float x = displayRect.Width / 2 - copyrightSize.X * scale / 2;
                    SpriteBatch.DrawString(copyrightFont,
                        COPYRIGHT_TEXT,
                       new Vector2(x, 4 * displayRect.Height / 5), Color.Black, 0, Vector2.Zero, scale, SpriteEffects.None, 0);
                    x = displayRect.Width / 2 - copyrightFont.MeasureString(URL_TEXT).X * scale / 2;
                    SpriteBatch.DrawString(copyrightFont,
                        URL_TEXT,
                        new Vector2(x, 4 * displayRect.Height / 5 +
                            copyrightSize.Y * scale), Color.Black, 0, Vector2.Zero, scale, SpriteEffects.None, 0);
                }
                SpriteBatch.End();
            }
        }
    }
}
