/*
 * Overlays a controls diagram on the screen beneath it, with a fade texture covering the whole
 * view and the diagram drawn in a centered square. While shown it keeps the network session
 * updating, and Start on the owner's pad pops it.
 */
using System;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace BrariRa.Go
{
    public class ControlLayoutScreenState : GameState
    {
        private Texture2D layoutTexture;
        private Texture2D fadeTexture;
        private Rectangle layoutArea;
        private GoNetwork network;
        private Gamepad owner;

        public ControlLayoutScreenState(GoNetwork network, Gamepad owner)
            : base(Flags.RenderLowerStates)
        {
            layoutTexture = Content.Load<Texture2D>("Controls");
            fadeTexture = Content.Load<Texture2D>("fade");

            this.network = network;
            this.owner = owner;

            // The square's side equals the title-safe height and it is centered in the view; a
            // 1280x720 view with safe height 576 puts it at (352, 72).
            layoutArea = new Rectangle((ViewRect.Width-TitleSafeRect.Height)/2, (ViewRect.Height-TitleSafeRect.Height)/2,
                TitleSafeRect.Height, TitleSafeRect.Height);
        }

        protected override void OnUpdate(GameTime gameTime)
        {          
            // The network is optional, but owner is dereferenced every frame and must be set.
            if (network != null)
                network.Update();

            if (owner.ButtonClick(Microsoft.Xna.Framework.Input.Buttons.Start))
                PopState();
        }

        protected override void OnRender()
        {
            SpriteBatch.Begin();
            SpriteBatch.Draw(fadeTexture,new Rectangle(0,0,ViewRect.Width,ViewRect.Height),Color.White);
            SpriteBatch.Draw(layoutTexture, this.layoutArea , Color.White);
            SpriteBatch.End();
        }
    }
}
