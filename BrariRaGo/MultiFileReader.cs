/*
 * Reads a MultiTutorialFacade from compiled content: an Int32 count, then that many strings stored
 * as its filenames.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Content;

namespace BrariRa.Go
{
    public class MultiFileReader : ContentTypeReader<MultiTutorialFacade>
    {
        protected override MultiTutorialFacade Read(ContentReader input, MultiTutorialFacade existingInstance)
        {
            existingInstance = new MultiTutorialFacade();
            List<String> loadUs = new List<string>();
            // A count of zero gives an empty list; any passed existingInstance is replaced.
            int size = input.ReadInt32();
            for (int i = 0; i < size; ++i)
            {
                loadUs.Add(input.ReadString());
            }
            existingInstance.filenames = loadUs;
            return existingInstance;
        }
    }
}
