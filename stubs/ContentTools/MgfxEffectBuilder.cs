// Stand-in for MonoGame's effect compiler output stage (mgfxc/MojoShader, Windows-only):
// writes an OpenGL MGFX (version 10) effect with hand-written GLSL shaders, in the layout
// read by Effect.ReadEffect / Shader(GraphicsDevice, BinaryReader) of MonoGame 3.8.3.
using System.Collections.Generic;
using System.IO;
using System.Text;
using Microsoft.Xna.Framework.Graphics;

namespace BrariRa.ContentTools
{
    /// <summary>
    /// Builds a one-technique, one-pass OpenGL MGFX effect that exposes the given parameters.
    /// </summary>
    /// <remarks>
    /// Vertex shader: position * World * View * Projection (when all three are declared), else
    /// position * WorldLightViewProjection (when declared), else position as is; passes TEXCOORD0.
    /// Pixel shader: the first declared texture (or white), with its alpha multiplied by 'alpha'
    /// when such a float parameter is declared.
    /// </remarks>
    public static class MgfxEffectBuilder
    {
        private const int MgfxVersion = 10;
        private const int OpenGLProfile = 0;
        private const string Signature = "MGFX";

        /// <summary>Returns the MGFX bytes (what CompiledEffectContent carries).</summary>
        public static byte[] Build(List<FxParameter> parameters, string techniqueName, string passName)
        {
            var vsMatrices = new List<int>();
            int world = parameters.FindIndex(p => IsMatrix4(p, "World"));
            int view = parameters.FindIndex(p => IsMatrix4(p, "View"));
            int projection = parameters.FindIndex(p => IsMatrix4(p, "Projection"));
            int lightMatrix = parameters.FindIndex(p => IsMatrix4(p, "WorldLightViewProjection"));
            if (world >= 0 && view >= 0 && projection >= 0)
            {
                vsMatrices.AddRange(new[] { world, view, projection });
            }
            else if (lightMatrix >= 0)
            {
                vsMatrices.Add(lightMatrix);
            }

            int texture = parameters.FindIndex(p => p.IsTexture);
            int alpha = parameters.FindIndex(
                p => p.Name == "alpha" && p.Class == EffectParameterClass.Scalar && p.Type == EffectParameterType.Single);

            byte[] body;
            using (var stream = new MemoryStream())
            using (var w = new BinaryWriter(stream))
            {
                // Constant buffers: 0 = vertex shader matrices, next = pixel shader alpha.
                int vsBuffer = -1;
                int psBuffer = -1;
                w.Write((vsMatrices.Count > 0 ? 1 : 0) + (alpha >= 0 ? 1 : 0));
                if (vsMatrices.Count > 0)
                {
                    vsBuffer = 0;
                    WriteConstantBuffer(w, "vs_uniforms_vec4", vsMatrices, 64);
                }

                if (alpha >= 0)
                {
                    psBuffer = vsBuffer + 1;
                    WriteConstantBuffer(w, "ps_uniforms_vec4", new List<int> { alpha }, 16);
                }

                // Exactly two shaders, one vertex and one pixel, are always written, whatever the
                // .fx file's passes declare; mgfxc writes the shaders compiled from each pass.
                w.Write(2);
                WriteVertexShader(w, vsMatrices.Count, vsBuffer);
                WritePixelShader(w, texture, psBuffer);

                w.Write(parameters.Count);
                foreach (FxParameter p in parameters)
                {
                    WriteParameter(w, p);
                }

                // One technique with one pass is written, using shaders 0 and 1, and the three
                // false flags mean the pass has no blend, depth-stencil or rasterizer state; mgfxc
                // writes every technique and pass with the states each one declares.
                w.Write(1);
                w.Write(techniqueName);
                w.Write(0);
                w.Write(1);
                w.Write(passName);
                w.Write(0);
                w.Write(0);
                w.Write(1);
                w.Write(false);
                w.Write(false);
                w.Write(false);
                w.Flush();
                body = stream.ToArray();
            }

            using (var stream = new MemoryStream())
            using (var w = new BinaryWriter(stream))
            {
                w.Write(Encoding.ASCII.GetBytes(Signature));
                w.Write((byte)MgfxVersion);
                w.Write((byte)OpenGLProfile);
                w.Write(Fnv1a(body));
                w.Write(body);
                w.Write(Encoding.ASCII.GetBytes(Signature));
                w.Flush();
                return stream.ToArray();
            }
        }

        private static bool IsMatrix4(FxParameter p, string name)
        {
            return p.Name == name && p.Class == EffectParameterClass.Matrix && p.Rows == 4 && p.Columns == 4;
        }

        private static void WriteConstantBuffer(BinaryWriter w, string name, List<int> parameterIndexes, int bytesEach)
        {
            w.Write(name);
            w.Write((short)(parameterIndexes.Count * bytesEach));
            w.Write(parameterIndexes.Count);
            for (int i = 0; i < parameterIndexes.Count; i++)
            {
                w.Write(parameterIndexes[i]);
                w.Write((ushort)(i * bytesEach));
            }
        }

        private static void WriteVertexShader(BinaryWriter w, int matrixCount, int constantBuffer)
        {
            var glsl = new StringBuilder();
            glsl.Append("#ifdef GL_ES\nprecision highp float;\nprecision mediump int;\n#endif\n");
            if (matrixCount > 0)
            {
                glsl.Append("uniform vec4 vs_uniforms_vec4[" + (matrixCount * 4) + "];\n");
            }

            glsl.Append("uniform vec4 posFixup;\nattribute vec4 vs_v0;\nattribute vec4 vs_v1;\n");
            glsl.Append("varying vec4 vTexCoord0;\nvoid main()\n{\n\tvec4 p = vs_v0;\n");
            for (int m = 0; m < matrixCount; m++)
            {
                // Rows of the buffer hold the columns of the XNA matrix (see SetValue(Matrix)).
                glsl.AppendFormat(
                    "\tp = p * mat4(vs_uniforms_vec4[{0}], vs_uniforms_vec4[{1}], vs_uniforms_vec4[{2}], vs_uniforms_vec4[{3}]);\n",
                    m * 4, m * 4 + 1, m * 4 + 2, m * 4 + 3);
            }

            glsl.Append("\tgl_Position = p;\n\tvTexCoord0 = vs_v1;\n");
            glsl.Append("\tgl_Position.y = gl_Position.y * posFixup.y;\n");
            glsl.Append("\tgl_Position.xy += posFixup.zw * gl_Position.ww;\n");
            glsl.Append("\tgl_Position.z = gl_Position.z * 2.0 - gl_Position.w;\n}\n");

            WriteShaderCode(w, true, glsl.ToString());
            w.Write((byte)0);
            WriteConstantBufferIndex(w, constantBuffer);
            w.Write((byte)2);
            WriteAttribute(w, "vs_v0", VertexElementUsage.Position, 0);
            WriteAttribute(w, "vs_v1", VertexElementUsage.TextureCoordinate, 1);
        }

        private static void WritePixelShader(BinaryWriter w, int texture, int constantBuffer)
        {
            var glsl = new StringBuilder();
            glsl.Append("#ifdef GL_ES\nprecision mediump float;\nprecision mediump int;\n#endif\n");
            if (constantBuffer >= 0)
            {
                glsl.Append("uniform vec4 ps_uniforms_vec4[1];\n");
            }

            if (texture >= 0)
            {
                glsl.Append("uniform sampler2D ps_s0;\n");
            }

            glsl.Append("varying vec4 vTexCoord0;\nvoid main()\n{\n");
            glsl.Append(texture >= 0 ? "\tvec4 c = texture2D(ps_s0, vTexCoord0.xy);\n" : "\tvec4 c = vec4(1.0);\n");
            if (constantBuffer >= 0)
            {
                glsl.Append("\tc.w = c.w * ps_uniforms_vec4[0].x;\n");
            }

            glsl.Append("\tgl_FragColor = c;\n}\n");

            WriteShaderCode(w, false, glsl.ToString());
            if (texture >= 0)
            {
                w.Write((byte)1);
                w.Write((byte)0); // SamplerType.Sampler2D
                w.Write((byte)0); // texture slot
                w.Write((byte)0); // sampler slot
                w.Write(false);   // no sampler state: the device's SamplerStates[0] applies
                w.Write("ps_s0");
                w.Write((byte)texture);
            }
            else
            {
                w.Write((byte)0);
            }

            WriteConstantBufferIndex(w, constantBuffer);
            w.Write((byte)0);
        }

        private static void WriteShaderCode(BinaryWriter w, bool isVertexShader, string glsl)
        {
            byte[] code = Encoding.ASCII.GetBytes(glsl);
            w.Write(isVertexShader);
            w.Write(code.Length);
            w.Write(code);
        }

        private static void WriteConstantBufferIndex(BinaryWriter w, int constantBuffer)
        {
            if (constantBuffer >= 0)
            {
                w.Write((byte)1);
                w.Write((byte)constantBuffer);
            }
            else
            {
                w.Write((byte)0);
            }
        }

        private static void WriteAttribute(BinaryWriter w, string name, VertexElementUsage usage, short location)
        {
            w.Write(name);
            w.Write((byte)usage);
            w.Write((byte)0);
            w.Write(location);
        }

        private static void WriteParameter(BinaryWriter w, FxParameter p)
        {
            w.Write((byte)p.Class);
            w.Write((byte)p.Type);
            w.Write(p.Name);
            w.Write(p.Semantic);
            w.Write(0);                // annotations
            w.Write((byte)p.Rows);
            w.Write((byte)p.Columns);
            w.Write(0);                // array elements
            w.Write(0);                // struct members
            if (!p.IsTexture)
            {
                // The OpenGL reader keeps bool and int values as floats too.
                foreach (float v in p.Defaults)
                {
                    w.Write(v);
                }
            }
        }

        private static int Fnv1a(byte[] data)
        {
            unchecked
            {
                uint hash = 2166136261;
                foreach (byte b in data)
                {
                    hash = (hash ^ b) * 16777619;
                }

                return (int)hash;
            }
        }
    }
}
