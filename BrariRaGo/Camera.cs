/*
 * Holds a perspective camera whose eye position comes from three orbital values (radius, elevation
 * and azimuth) around the world origin, and exposes the resulting view and projection matrices.
 * The pressure-based Update integrates input over elapsed time, clamps each value, then rebuilds
 * vectors and matrices in that order. The vector-based Update skips the orbital values and sets
 * the view directly. The constructors leave the matrices unset, so ResetCameraLocation or an
 * Update must run before they are read.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;


namespace BrariRa.Go
{
    public class Camera
    {
        public const float CameraHudAdjust = .09f;

        private const float NEAR_PLANE = .01f;
        private const float FAR_PLANE = 60f;

        /// <summary>
        /// Rates per second at full pressure; e.g. radial pressure 1 over a 1/60 s frame grows the
        /// radius by 0.8/60, about 0.013.
        /// </summary>
        private const float RADIUS_VELOCITY = .8f;
        private const float ELEVATION_VELOCITY =  .7f;
        private const float AZIMUTH_VELOCITY =  .7f;

        /// <summary>
        /// Clamp ranges: radius 1.5 to 7, elevation from level (0) to straight overhead (PiOver2),
        /// azimuth up to 45 degrees either side.
        /// </summary>
        private const float RADIUS_LOWER_BOUND = 1.5f;
        private const float RADIUS_UPPER_BOUND = 7.0f;
        private const float ELEVATION_LOWER_BOUND = 0f;
        private const float ELEVATION_UPPER_BOUND = MathHelper.PiOver2;
        private const float AZIMUTH_LOWER_BOUND = -MathHelper.PiOver4;
        private const float AZIMUTH_UPPER_BOUND = MathHelper.PiOver4;
        

        //Orbital coordinates
        private float radius;
        private float elevation;
        private float azimuth;

        private Vector3 position;
        private Vector3 focus;
        private Vector3 dorsal;
        private Viewport viewport;

        private Matrix viewMatrix;
        private Matrix projectionMatrix;

        /// <summary>
        /// Fraction of the radius by which eye and target are both shifted along the up vector, so
        /// the picture slides without changing the view direction.
        /// </summary>
        private readonly float cameraAdjust;

        public Camera(Viewport viewport, float offset, float initialElevation, float initialRadius)
            : this(viewport, offset)
        {
            this.elevation = initialElevation;
            this.radius = initialRadius;
        }

        /// <summary>
        /// Radius, elevation and azimuth stay zero here until ResetCameraLocation or an Update sets
        /// them.
        /// </summary>
        public Camera(Viewport viewport, float offset)
        {
            this.viewport = viewport;
            focus = Vector3.Zero;

            cameraAdjust = offset;
        }

        public void ResetCameraLocation()
        {
            this.radius = 5f;
            this.elevation = ELEVATION_UPPER_BOUND;
            this.azimuth = 0;

            CalculateVectors();
            CalculateMatrices();
        }

        /// <summary>
        /// Starts at (0,0,radius) and tilts about X by -elevation: elevation 0 leaves it there,
        /// while PiOver2 carries it to (0,radius,0) above the origin and tips dorsal to (0,0,-1) so
        /// the up vector stays perpendicular to the view. Azimuth then swings the position about
        /// that tilted dorsal axis.
        /// </summary>
        private void CalculateVectors()
        {
            this.position = Vector3.UnitZ * this.radius;
            this.dorsal = Vector3.Up;

            Matrix rotation = Matrix.CreateRotationX(-this.elevation);
            this.position = Vector3.Transform(this.position, rotation);
            this.dorsal = Vector3.Transform(this.dorsal, rotation);

            rotation = Matrix.CreateFromAxisAngle(this.dorsal, this.azimuth);
            this.position = Vector3.Transform(this.position, rotation);
           
        }

        private void CalculateMatrices()
        {
            // E.g. an offset of 0.09 at radius 5 shifts eye and target by 0.45 along dorsal, so
            // the shift grows as the camera pulls back.
            float adjust = cameraAdjust * radius;
            
            this.viewMatrix = Matrix.CreateLookAt(this.position+adjust*dorsal,
                                                this.focus+adjust*dorsal, this.dorsal);
            this.projectionMatrix = Matrix.CreatePerspectiveFieldOfView(MathHelper.PiOver4,
                                                    this.viewport.AspectRatio,
                                                    NEAR_PLANE, FAR_PLANE);
            // Dorsal is returned to Up afterwards; CalculateVectors rebuilds the tilted vector
            // from Up each time, so it must run before this method.
            dorsal = Vector3.Up;
        }

        public void Update(Vector3 position, Vector3 lookat, Vector3 up)
        {
            this.position = position;
            // Uses the last orbital radius, so the shift follows whatever radius was set before
            // this call.
            float adjust = cameraAdjust * radius;
            // The shift here is always along world Up, independent of the up argument that orients
            // the view.
            this.dorsal.X = 0;
            this.dorsal.Y = 1;
            this.dorsal.Z = 0;
            this.viewMatrix = Matrix.CreateLookAt(this.position + adjust*dorsal,
                                                    lookat + adjust*dorsal, up);
            this.projectionMatrix = Matrix.CreatePerspectiveFieldOfView(MathHelper.PiOver4,
                                                    this.viewport.AspectRatio,
                                                    NEAR_PLANE, FAR_PLANE);
        }

        public void Update(GameTime gameTime, float radialPressure, float elevationalPressure,
            float azumithalPressure, Vector3 focus)
        {
            this.focus = focus;
            //Update position

            this.radius += radialPressure * RADIUS_VELOCITY *
                (float)gameTime.ElapsedGameTime.TotalSeconds;
            this.elevation += elevationalPressure * ELEVATION_VELOCITY *
                (float)gameTime.ElapsedGameTime.TotalSeconds;
            this.azimuth += azumithalPressure * AZIMUTH_VELOCITY *
                (float)gameTime.ElapsedGameTime.TotalSeconds;

            // Clamping after integrating keeps a long frame time from leaving any value out of
            // range.
            if (this.radius > RADIUS_UPPER_BOUND)
                this.radius = RADIUS_UPPER_BOUND;
            else if (this.radius < RADIUS_LOWER_BOUND)
                this.radius = RADIUS_LOWER_BOUND;

            if (this.elevation > ELEVATION_UPPER_BOUND)
                this.elevation = ELEVATION_UPPER_BOUND;
            else if (this.elevation < ELEVATION_LOWER_BOUND)
                this.elevation = ELEVATION_LOWER_BOUND;

            if (this.azimuth > AZIMUTH_UPPER_BOUND)
                this.azimuth = AZIMUTH_UPPER_BOUND;
            else if (this.azimuth < AZIMUTH_LOWER_BOUND)
                this.azimuth = AZIMUTH_LOWER_BOUND;


            CalculateVectors(); //Find the new values of position and dorsal
            CalculateMatrices(); //Calculate the new values based on position and dorsal

        }


        public Matrix GetViewMatrix()
        {
            return this.viewMatrix;
        }

        public Matrix GetProjectionMatrix()
        {
            return this.projectionMatrix;
        }

        public float Elevation
        {
            get { return elevation; }
        }
    }
}
