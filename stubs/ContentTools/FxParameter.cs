// Stand-in for the parameter reflection of MonoGame's effect compiler (HLSL compilation is
// Windows-only): one global parameter as declared in a .fx file.
using Microsoft.Xna.Framework.Graphics;

namespace BrariRa.ContentTools
{
    /// <summary>
    /// A global (uniform) parameter declared in a .fx file.
    /// </summary>
    public sealed class FxParameter
    {
        /// <summary>Parameter name, as used with Effect.Parameters[name].</summary>
        public string Name { get; set; }

        /// <summary>HLSL semantic, or an empty string.</summary>
        public string Semantic { get; set; } = string.Empty;

        /// <summary>Scalar, Vector, Matrix or Object (textures).</summary>
        public EffectParameterClass Class { get; set; }

        /// <summary>Bool, Int32, Single or one of the texture types.</summary>
        public EffectParameterType Type { get; set; }

        /// <summary>Row count (1 for scalars and vectors, 0 for textures).</summary>
        public int Rows { get; set; }

        /// <summary>Column count (vector length for vectors, 0 for textures).</summary>
        public int Columns { get; set; }

        /// <summary>Initial values in the order the runtime stores them; null for textures.</summary>
        public float[] Defaults { get; set; }

        /// <summary>True for texture parameters.</summary>
        public bool IsTexture
        {
            get { return Class == EffectParameterClass.Object; }
        }
    }
}
