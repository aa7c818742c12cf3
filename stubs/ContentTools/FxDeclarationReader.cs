// Stand-in for the HLSL front end of MonoGame's effect compiler (HLSL compilation is
// Windows-only): reads only the global parameter declarations and the first
// technique/pass names of a .fx file; function bodies are skipped.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.Xna.Framework.Content.Pipeline;
using Microsoft.Xna.Framework.Graphics;

namespace BrariRa.ContentTools
{
    /// <summary>
    /// Reads the global parameter declarations of an HLSL effect file.
    /// </summary>
    public sealed class FxDeclarationReader
    {
        private static readonly Regex Declaration = new Regex(
            @"^(?:(?:uniform|extern|shared|const|row_major|column_major)\s+)*" +
            @"(?<type>\w+)\s+(?<name>\w+)\s*(?<array>\[[^\]]*\])?\s*" +
            @"(?::\s*(?<semantic>\w+))?\s*(?:<[^>]*>)?\s*(?:=\s*(?<init>.*))?$",
            RegexOptions.Singleline);

        private static readonly Regex Number = new Regex(
            @"(?<![\w.])[-+]?(?:\d+\.?\d*|\.\d+)(?:[eE][-+]?\d+)?|\btrue\b|\bfalse\b");

        private readonly ContentIdentity identity;

        /// <summary>
        /// Parses <paramref name="code"/>; <paramref name="identity"/> is used in error messages.
        /// </summary>
        public FxDeclarationReader(string code, ContentIdentity identity)
        {
            this.identity = identity;
            Parameters = new List<FxParameter>();

            // Preprocessor lines are blanked, not run, so #include and #define take no effect
            // here, while MonoGame's effect compiler preprocesses the HLSL first.
            string text = Regex.Replace(code, @"/\*.*?\*/", " ", RegexOptions.Singleline);
            text = Regex.Replace(text, @"//[^\n]*", " ");
            text = Regex.Replace(text, @"^[ \t]*#.*$", " ", RegexOptions.Multiline);

            // Only the first technique and the first pass are kept, unlike MonoGame's effect
            // compiler, which keeps every technique and pass in the file.
            Match technique = Regex.Match(text, @"\btechnique(?:10|11)?\s+(\w+)");
            TechniqueName = technique.Success ? technique.Groups[1].Value : "Technique1";
            Match pass = Regex.Match(text, @"\bpass\s+(\w+)");
            PassName = pass.Success ? pass.Groups[1].Value : "Pass1";

            foreach (string statement in SplitTopLevelStatements(text))
            {
                ReadStatement(statement);
            }
        }

        /// <summary>Global parameters in declaration order.</summary>
        public List<FxParameter> Parameters { get; }

        /// <summary>Name of the first technique (or "Technique1").</summary>
        public string TechniqueName { get; }

        /// <summary>Name of the first pass (or "Pass1").</summary>
        public string PassName { get; }

        /// <summary>
        /// Yields the statements at file scope that end with ';'; blocks without an '='
        /// before their '{' (functions, structs, techniques) are dropped.
        /// </summary>
        private static IEnumerable<string> SplitTopLevelStatements(string text)
        {
            var current = new StringBuilder();
            int depth = 0;
            foreach (char c in text)
            {
                if (c == ';' && depth == 0)
                {
                    yield return current.ToString().Trim();
                    current.Clear();
                    continue;
                }

                current.Append(c);
                if (c == '{')
                {
                    depth++;
                }
                else if (c == '}' && --depth == 0)
                {
                    string s = current.ToString();
                    int brace = s.IndexOf('{');
                    if (s.IndexOf('=', 0, brace) < 0)
                    {
                        current.Clear();
                    }
                }
            }
        }

        private void ReadStatement(string statement)
        {
            if (statement.Length == 0 || statement.StartsWith("static", StringComparison.Ordinal)
                || statement.StartsWith("typedef", StringComparison.Ordinal))
            {
                return;
            }

            Match m = Declaration.Match(statement);
            if (!m.Success)
            {
                throw new InvalidContentException("Cannot read the declaration '" + statement + "'.", identity);
            }

            string type = m.Groups["type"].Value;
            string init = m.Groups["init"].Success ? m.Groups["init"].Value : string.Empty;
            if (type.StartsWith("sampler", StringComparison.OrdinalIgnoreCase) && init.Length > 0)
            {
                // sampler S = sampler_state { Texture = <T>; }: the texture T is the parameter.
                return;
            }

            if (m.Groups["array"].Success)
            {
                // Arrays are rejected here, while MonoGame's effect compiler accepts array
                // parameters such as SkinnedEffect's Bones.
                throw new InvalidContentException("Array parameters are not supported: '" + statement + "'.", identity);
            }

            var parameter = new FxParameter
            {
                Name = m.Groups["name"].Value,
                Semantic = m.Groups["semantic"].Success ? m.Groups["semantic"].Value : string.Empty,
            };
            SetType(parameter, type);
            if (!parameter.IsTexture)
            {
                parameter.Defaults = ReadDefaults(parameter, init);
            }

            Parameters.Add(parameter);
        }

        private void SetType(FxParameter p, string type)
        {
            string t = type.ToLowerInvariant();
            Match shape = Regex.Match(t, @"^(float|half|double)(\d)?(?:x(\d))?$");
            if (shape.Success)
            {
                int a = shape.Groups[2].Success ? int.Parse(shape.Groups[2].Value, CultureInfo.InvariantCulture) : 1;
                bool isMatrix = shape.Groups[3].Success;
                p.Type = EffectParameterType.Single;
                p.Class = isMatrix ? EffectParameterClass.Matrix
                    : shape.Groups[2].Success ? EffectParameterClass.Vector : EffectParameterClass.Scalar;
                p.Rows = isMatrix ? a : 1;
                p.Columns = isMatrix ? int.Parse(shape.Groups[3].Value, CultureInfo.InvariantCulture) : a;
                return;
            }

            p.Rows = 1;
            p.Columns = 1;
            p.Class = EffectParameterClass.Scalar;
            switch (t)
            {
                case "matrix":
                    p.Class = EffectParameterClass.Matrix;
                    p.Type = EffectParameterType.Single;
                    p.Rows = 4;
                    p.Columns = 4;
                    return;
                case "bool":
                    p.Type = EffectParameterType.Bool;
                    return;
                case "int":
                case "uint":
                case "dword":
                    p.Type = EffectParameterType.Int32;
                    return;
            }

            p.Class = EffectParameterClass.Object;
            p.Rows = 0;
            p.Columns = 0;
            switch (t)
            {
                case "texture":
                    p.Type = EffectParameterType.Texture;
                    return;
                case "texture1d":
                    p.Type = EffectParameterType.Texture1D;
                    return;
                case "texture2d":
                case "sampler":
                case "sampler2d":
                    p.Type = EffectParameterType.Texture2D;
                    return;
                case "texture3d":
                    p.Type = EffectParameterType.Texture3D;
                    return;
                case "texturecube":
                    p.Type = EffectParameterType.TextureCube;
                    return;
            }

            throw new InvalidContentException("Unsupported parameter type '" + type + "' for '" + p.Name + "'.", identity);
        }

        /// <summary>
        /// Reads numbers (and true/false) from an initializer; matrices are stored transposed
        /// like EffectParameter.SetValue(Matrix) does.
        /// </summary>
        private static float[] ReadDefaults(FxParameter p, string init)
        {
            var values = new float[p.Rows * p.Columns];
            var numbers = new List<float>();
            foreach (Match n in Number.Matches(init))
            {
                numbers.Add(n.Value == "true" ? 1f : n.Value == "false" ? 0f
                    : float.Parse(n.Value, NumberStyles.Float, CultureInfo.InvariantCulture));
            }

            for (int i = 0; i < values.Length && numbers.Count > 0; i++)
            {
                float v = numbers.Count == 1 ? numbers[0] : i < numbers.Count ? numbers[i] : 0f;
                int row = i / p.Columns;
                int column = i % p.Columns;
                values[p.Class == EffectParameterClass.Matrix ? column * p.Rows + row : i] = v;
            }

            return values;
        }
    }
}
