/*
 * Maps a board size mode to the world matrix used to place the board. All three sizes get the same
 * 90 degree rotation about the X axis.
 */
using Microsoft.Xna.Framework;

namespace BrariRa.Go
{
    public static class BoardViewTransformer
    {
        public static Matrix GetBoardWorldMatrix(TransformerMode mode)
        {
            switch (mode)
            {
                case TransformerMode.Board9x9:
                    return GetBoardWorldMatrix9x9();
                case TransformerMode.Board13x13:
                    return GetBoardWorldMatrix13x13();
                case TransformerMode.Board19x19:
                    return GetBoardWorldMatrix19x19();
                default:
                    // Any value outside the three board sizes, such as an integer cast to the
                    // enum, throws instead of falling back to a default matrix.
                    throw new System.Exception("Unknown Transformer Mode");
            }
        }

        private static Matrix GetBoardWorldMatrix19x19()
        {
            return Matrix.CreateRotationX(MathHelper.ToRadians(90));
        }

        private static Matrix GetBoardWorldMatrix13x13()
        {
            return Matrix.CreateRotationX(MathHelper.ToRadians(90));
        }

        private static Matrix GetBoardWorldMatrix9x9()
        {
            return Matrix.CreateRotationX(MathHelper.ToRadians(90));
        }
    }
}
