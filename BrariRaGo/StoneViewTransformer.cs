/*
 * Computes the world matrix that places a stone model on a 9x9, 13x13 or 19x19 board in 3D. For
 * each size a base matrix is built once: it scales the model by one over the board size, turns it
 * a quarter turn about X, lifts it to that size's stone center height and shifts it to the corner
 * intersection. Placing a stone then adds a translation of (coordinate - 1) times that size's
 * intersection step along X and Z.
 */
using Microsoft.Xna.Framework;
using System;


namespace BrariRa.Go
{
    public static class StoneViewTransformer
    {
        public const float StoneCenterHeight_19 = 0.2f;
        public const float StoneCenterHeight_13 = 0.21f;
        public const float StoneCenterHeight_9 = 0.22f;
        private const float intersectionStep19 = 0.103f;
        private const float intersectionStep13 = 0.151f;
        private const float intersectionStep9 = 0.222f;

        private static readonly Matrix toOneOneCornerSurface19;
        private static readonly Matrix toOneOneCornerSurface13;
        private static readonly Matrix toOneOneCornerSurface9;

        static StoneViewTransformer()
        {
            // XNA matrices multiply left to right, so the scale and rotation act on the model
            // before both translations, and the translations themselves are not rotated.
            toOneOneCornerSurface19 =
                Matrix.CreateScale(0.05263158f) *
                Matrix.CreateRotationX(MathHelper.PiOver2) *
                Matrix.CreateTranslation(StoneCenterHeight_19 * Vector3.Up) *
                Matrix.CreateTranslation(new Vector3(-0.927f, 0, -0.927f));

            toOneOneCornerSurface13 =
                Matrix.CreateScale(0.07692308f) *
                Matrix.CreateRotationX(MathHelper.PiOver2) *
                Matrix.CreateTranslation(StoneCenterHeight_13 * Vector3.Up) *
                Matrix.CreateTranslation(new Vector3(-0.906f, 0, -0.906f));

            toOneOneCornerSurface9 =
                Matrix.CreateScale(0.11111111f) *
                Matrix.CreateRotationX(MathHelper.PiOver2) *
                Matrix.CreateTranslation(StoneCenterHeight_9 * Vector3.Up) *
                Matrix.CreateTranslation(new Vector3(-0.888f, 0, -0.888f));
        }

        /// <summary>
        /// Any mode other than the three board sizes throws.
        /// </summary>
        public static Matrix GetStoneWorldMatrix(BoardLocation location, TransformerMode mode)
        {
            switch (mode)
            {
                case TransformerMode.Board9x9:
                    return GetStoneWorldMatrix9x9(location);

                case TransformerMode.Board13x13:
                    return GetStoneWorldMatrix13x13(location);                    

                case TransformerMode.Board19x19:
                    return GetStoneWorldMatrix19x19(location);
                
                default:
                    throw new Exception("Unknown Transformer Mode");
            }
        }

        private static Matrix GetStoneWorldMatrix19x19(BoardLocation location)
        {
            // On 19x19 the center point (10, 10) moves 9 * 0.103 = 0.927 on each axis. That
            // cancels the corner shift of -0.927, so the board center lands at the world origin.
            // The 13x13 offset (6 * 0.151 = 0.906) and the 9x9 offset (4 * 0.222 = 0.888) do the
            // same.
            Matrix worldMatrix =
                toOneOneCornerSurface19 *
                Matrix.CreateTranslation(new Vector3(
                    (location.LetterCoordinate - 1) * intersectionStep19, 0,
                    (location.NumberCoordinate - 1) * intersectionStep19));
            return worldMatrix;
        }

        private static Matrix GetStoneWorldMatrix13x13(BoardLocation location)
        {
            Matrix worldMatrix =
                toOneOneCornerSurface13 *
                Matrix.CreateTranslation(new Vector3(
                    (location.LetterCoordinate - 1) * intersectionStep13, 0,
                    (location.NumberCoordinate - 1) * intersectionStep13));
            return worldMatrix;
        }

        private static Matrix GetStoneWorldMatrix9x9(BoardLocation location)
        {
            Matrix worldMatrix =
                toOneOneCornerSurface9 *
                Matrix.CreateTranslation(new Vector3(
                    (location.LetterCoordinate - 1) * intersectionStep9, 0,
                    (location.NumberCoordinate - 1) * intersectionStep9));
            return worldMatrix;
        }



    }


}
