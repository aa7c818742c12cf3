/*
 * Lists the content asset names that MultipleTutorial loads, in order, as Tutorial objects.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;

namespace BrariRa.Go
{
    public class MultiTutorialFacade
    {
        public List<String> filenames;
    }
}
