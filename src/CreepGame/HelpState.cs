/*
 * Shows the static help screen with a back button and a smoke plume that follows the cursor.
 * Update returns a MenuState when the back button is clicked and this otherwise.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System;
using System.Linq;

namespace CreepGame
{
    public class HelpState : IGameState
    {
        private const float puffTimer = 0.25f;
        private float timeTillPuff;
        private ParticleEffects.SmokePlumeParticleSystem smoke;
        /// <summary>
        /// Back button sized from the menu2[3] texture and pinned to the bottom-left corner of the
        /// window.
        /// </summary>
        Rectangle backRect = new Rectangle(0, CreepGame.winDimY - CreepGame.menu2[3].Height, CreepGame.menu2[3].Width, CreepGame.menu2[3].Height);

        public HelpState()
        {
            timeTillPuff = 0.0f;
            // timeTillPuff starts at 0, so the first Update already emits a puff.
            smoke = new ParticleEffects.SmokePlumeParticleSystem(9, CreepGame.smoke, 1f);
        }

        public IGameState Update(GameTime gameTime)
        {
            // Update smoke
            UpdateSmokePlume((float)gameTime.ElapsedGameTime.TotalSeconds);
            smoke.Update(gameTime);

            if (backRect.Contains(CreepGame.curMousePt()) && CreepGame.gotDiscreteLeftClick())
            {
                CreepGame.playVoiceover(CreepGame.main_menu);
                return new MenuState();
            }

            return this;
        }

        public void Draw(SpriteBatch spriteBatch, Viewport viewport)
        {
            spriteBatch.Begin();
            spriteBatch.Draw(CreepGame.helpScreen, new Rectangle(0, 0, CreepGame.winDimX, CreepGame.winDimY), Color.White);

            // Hover is tested against the raw mouse state here, while Update uses curMousePt for
            // the click.
            if (!(backRect.Contains(new Point(Mouse.GetState().X, Mouse.GetState().Y))))
            {
                spriteBatch.Draw(CreepGame.menu2[3], backRect, Color.White);
            }
            else
            {
                spriteBatch.Draw(CreepGame.menu2_hover[3], backRect, Color.White);
            }

            smoke.Draw(spriteBatch);
            spriteBatch.Draw(CreepGame.pointer, new Rectangle(Mouse.GetState().X, Mouse.GetState().Y, CreepGame.pointer.Width, CreepGame.pointer.Height), Color.White);
            spriteBatch.End();
        }
        private void UpdateSmokePlume(float dt)
        {
            // Emits one puff when the countdown drops below zero, then resets it to 0.25 s.
            // Leftover time is discarded, so at most one puff comes per frame.
            timeTillPuff -= dt;

            if (timeTillPuff < 0)
            {
                Vector2 pos = Vector2.Zero;

                MouseState ms = Mouse.GetState();
                pos.X = ms.X + (CreepGame.pointer.Width / 2f);
                pos.Y = ms.Y + (CreepGame.pointer.Height / 2f);

                smoke.AddParticles(pos);
                timeTillPuff = puffTimer;
            }
        }
    }
}
