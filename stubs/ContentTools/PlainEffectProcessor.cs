// Stand-in for MonoGame's EffectProcessor (HLSL compilation is Windows-only): keeps the
// parameters declared in the .fx file and replaces its shaders by one plain GLSL pass.
using System.Linq;
using Microsoft.Xna.Framework.Content.Pipeline;
using Microsoft.Xna.Framework.Content.Pipeline.Graphics;
using Microsoft.Xna.Framework.Content.Pipeline.Processors;

namespace BrariRa.ContentTools
{
    /// <summary>
    /// Builds an OpenGL (DesktopGL) effect from the parameter declarations of a .fx file,
    /// read by the stock EffectImporter. See <see cref="MgfxEffectBuilder"/> for the shaders.
    /// </summary>
    [ContentProcessor(DisplayName = "Plain Effect (no HLSL) - BrariRa")]
    public class PlainEffectProcessor : ContentProcessor<EffectContent, CompiledEffectContent>
    {
        /// <inheritdoc/>
        public override CompiledEffectContent Process(EffectContent input, ContentProcessorContext context)
        {
            if (context.TargetPlatform != TargetPlatform.DesktopGL)
            {
                context.Logger.LogWarning(null, input.Identity,
                    "PlainEffectProcessor writes OpenGL effects; target platform is " + context.TargetPlatform + ".");
            }

            var fx = new FxDeclarationReader(input.EffectCode, input.Identity);
            byte[] code = MgfxEffectBuilder.Build(fx.Parameters, fx.TechniqueName, fx.PassName);
            context.Logger.LogMessage("{0}: {1}", fx.TechniqueName,
                string.Join(", ", fx.Parameters.Select(p => p.Name + " " + p.Class + "/" + p.Type)));
            return new CompiledEffectContent(code);
        }
    }
}
