using System;
using Microsoft.Xna.Framework.Graphics;

namespace BrariRa.Go
{
    /// <summary>
    /// Class that provides a facade for tutorials. Simply to make Tutorial generation easier by centralizing
    /// slot size reference/usage, i.e. it makes these standard for all tutorials.
    /// </summary>
    public class TutorialFacade
    {
        /// <summary>
        /// These are public fields, filled when the asset is loaded through
        /// Content.Load&lt;TutorialFacade&gt;.
        /// </summary>
        public String introTitle, introBody, endTitle, endBody, menuLabel, menuDescription;
        public String[] lessonIntroTitle, lessonIntroBody, lessonEndTitle, lessonEndBody;
        public String[] lessonAssetName;
        public int numberOfLessons;
    }
}
