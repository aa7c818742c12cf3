// Stand-in for the XACT project reader of the XACT builder (Windows-only): reads a minimal
// XACT-project-like .xap text of "Key = Value;" lines and "Block { ... }" blocks.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.Xna.Framework.Content.Pipeline;

namespace BrariRa.ContentTools
{
    /// <summary>
    /// Imports a .xap audio project with the blocks "Global Settings" (Name, Category { Name }),
    /// "Wave Bank" (Name, Sample Rate) and "Sound Bank" (Name, Cue { Name, Category, Duration,
    /// Loop Count }). Other keys and blocks are ignored.
    /// </summary>
    [ContentImporter(".xap", DisplayName = "XACT Project Importer - BrariRa", DefaultProcessor = "XactProjectProcessor")]
    public class XapImporter : ContentImporter<XactProjectContent>
    {
        /// <inheritdoc/>
        public override XactProjectContent Import(string filename, ContentImporterContext context)
        {
            var project = new XactProjectContent
            {
                Identity = new ContentIdentity(filename, GetType().Name),
                SettingsName = Path.GetFileNameWithoutExtension(filename),
            };
            string text = Regex.Replace(File.ReadAllText(filename), @"//[^\n]*", string.Empty);
            var blocks = new Stack<string>();
            var token = new StringBuilder();
            string key = null;
            XactCueContent cue = null;

            foreach (char c in text)
            {
                switch (c)
                {
                    case '{':
                        blocks.Push(token.ToString().Trim());
                        token.Clear();
                        if (blocks.Peek() == "Cue")
                        {
                            cue = new XactCueContent();
                            project.Cues.Add(cue);
                        }

                        break;
                    case '}':
                        if (blocks.Count == 0)
                        {
                            throw new InvalidContentException("Unbalanced '}'.", project.Identity);
                        }

                        blocks.Pop();
                        token.Clear();
                        break;
                    case '=' when key == null:
                        key = token.ToString().Trim();
                        token.Clear();
                        break;
                    case ';':
                        if (key != null)
                        {
                            Set(project, blocks.Count > 0 ? blocks.Peek() : string.Empty, cue, key, token.ToString().Trim());
                        }

                        key = null;
                        token.Clear();
                        break;
                    default:
                        token.Append(c);
                        break;
                }
            }

            AddDefaultCategories(project);
            return project;
        }

        private static void Set(XactProjectContent project, string block, XactCueContent cue, string key, string value)
        {
            switch (block + "/" + key)
            {
                case "Global Settings/Name":
                    project.SettingsName = value;
                    break;
                case "Category/Name":
                    project.Categories.Add(value);
                    break;
                case "Wave Bank/Name":
                    project.WaveBankName = value;
                    break;
                case "Wave Bank/Sample Rate":
                    // The wave bank has one sample rate for the whole project here, while XACT
                    // takes each wave's format from its own audio file.
                    project.SampleRate = Number(project, value);
                    break;
                case "Sound Bank/Name":
                    project.SoundBankName = value;
                    break;
                case "Cue/Name":
                    cue.Name = value;
                    break;
                case "Cue/Category":
                    cue.Category = value;
                    break;
                case "Cue/Duration":
                    cue.DurationMs = Number(project, value);
                    break;
                case "Cue/Loop Count":
                    cue.LoopCount = value == "Infinite" ? XactCueContent.InfiniteLoop : Number(project, value);
                    break;
            }
        }

        private static int Number(XactProjectContent project, string value)
        {
            int result;
            if (!int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out result))
            {
                throw new InvalidContentException("Not a number: '" + value + "'.", project.Identity);
            }

            return result;
        }

        // A project without categories gets XACT's usual ones.
        private static void AddDefaultCategories(XactProjectContent project)
        {
            if (project.Categories.Count == 0)
            {
                project.Categories.AddRange(new[] { "Global", "Default", "Music" });
            }
        }
    }
}
