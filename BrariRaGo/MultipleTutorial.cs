/*
 * Loads a series of Tutorial assets through a ContentManager, one for each name in the facade, and
 * keeps them in the facade's order.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework.Content;
using System.Xml.Serialization;
namespace BrariRa.Go
{
    public class MultipleTutorial
    {
        private List<Tutorial> tutorials;
        

        public MultipleTutorial(MultiTutorialFacade facade, ContentManager content)
        {
            tutorials = new List<Tutorial>();
            for (int i = 0; i < facade.filenames.Count; i++)
            {
                tutorials.Add(content.Load<Tutorial>(facade.filenames[i]));
            }
        }

    }
}
