using System;
using Microsoft.Xna.Framework.Content;

namespace BrariRa.Go
{
    /// <summary>
    /// The build-time form of the game's <c>TutorialFacade</c>, read from XML; the fields are the game's, in its order,
    /// so MonoGame's reflective writer and reader carry it over.
    /// </summary>
    [ContentSerializerRuntimeType("BrariRa.Go.TutorialFacade, BrariRaGo")]
    public class TutorialFacade
    {
        /// <summary>
        /// Renaming, retyping or reordering these fields breaks loading, since the runtime type
        /// reads them in this order.
        /// </summary>
        public String introTitle, introBody, endTitle, endBody, menuLabel, menuDescription;
        public String[] lessonIntroTitle, lessonIntroBody, lessonEndTitle, lessonEndBody;
        public String[] lessonAssetName;
        public int numberOfLessons;
    }
}
