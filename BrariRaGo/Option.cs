/*
 * A labeled menu entry with an optional array of choice strings; Accept and Back are shared
 * instances that carry no choices.
 */
using Microsoft.Xna.Framework;

namespace BrariRa.Go
{
    public class Option
    {
        private string label;
        private string[] options;

        public static Option Accept = new Option("Accept",null);
        public static Option Back = new Option("Back",null);

        public Option(string label, string[] options)
        {
            this.label = label;
            this.options = options;
        }

        public string Label
        {
            get { return label; }
        }

        public string[] Options
        {
            get { return options; }
        }
    }
}
