/*
 * Runs the title menu in two modes chosen by inNext. The main row has four boxes that lead to
 * level select, high scores, help and a null result. The level-select row has boxes for 15, 20 and
 * 25 boards and a back box. Update maps a click on box i, or Escape as index 3, to getNewState,
 * which either flips the mode and returns this or builds the next state. Draw picks the menu or
 * menu2 textures by the same flag, and a smoke plume follows the cursor while the menu stays open.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using System;
using System.Collections.Generic;
using System.Linq;

using System.Threading;
namespace CreepGame
{
    public class MenuState : IGameState
    {
        // Dimension variables
        private static float scale = CreepGame.boardScale;
        private static int bWidth = CreepGame.menu[1].Width;
        private static int bHeight = CreepGame.menu[1].Height;
        private int boxHeight = CreepGame.menu[0].Height;
        private Rectangle[] boxes;
        private Boolean inNext;
        private int space;
        private const float puffTimer = 0.25f;
        private float timeTillPuff;
        private ParticleEffects.SmokePlumeParticleSystem smoke;

        public MenuState()
        {
            // Four buttons leave five equal gaps across the window. With a 1280-pixel window and
            // 200-pixel buttons, space is (1280 - 800) / 5 = 96, so the boxes start at x = 96,
            // 392, 688 and 984.
            space = (CreepGame.winDimX - (4 * CreepGame.menu[0].Width)) / 5;
            boxes = new Rectangle[] { new Rectangle(space, CreepGame.winDimY - (boxHeight), bWidth, bHeight),
                                      new Rectangle(2 * space + bWidth, CreepGame.winDimY - (boxHeight), bWidth, bHeight),
                                      new Rectangle(3 * space + (2 * bWidth), CreepGame.winDimY - (boxHeight), bWidth, bHeight),
                                      new Rectangle(4 * space + (3 * bWidth), CreepGame.winDimY - (boxHeight), bWidth, bHeight)
                                    };
            inNext = false;
            timeTillPuff = 0.0f;
            // timeTillPuff starts at 0, so the first Update emits a puff.
            smoke = new ParticleEffects.SmokePlumeParticleSystem(200, CreepGame.smoke, 1f);
        }

        public IGameState Update(GameTime gameTime)
        {

            // Escape acts as box 3: it returns null from the main row and goes back from the
            // level-select row.
            if (CreepGame.gotDiscreteEsc())
            {
                return this.getNewState(3);
            }

            // In either mode, both branches return getNewState(i) for a left click inside box i.
            // The loop needs boxes to have at least as many entries as CreepGame.menu.
            for (int i = 0; i < CreepGame.menu.Length; i++)
            {
                if (boxes[i].Contains(CreepGame.curMousePt()) && inNext == false)
                {
                    if (CreepGame.gotDiscreteLeftClick() && inNext == false)
                    {
                        // Make a start state
                        return this.getNewState(i);

                    }
                }
                else if (boxes[i].Contains(CreepGame.curMousePt()) && CreepGame.gotDiscreteLeftClick() && inNext == true)
                {
                    return this.getNewState(i);
                }
            }

            // Update smoke
            UpdateSmokePlume((float)gameTime.ElapsedGameTime.TotalSeconds);
            // A click that changes state returns before this point, so the smoke only advances on
            // frames that stay on the menu.
            smoke.Update(gameTime);

            return this;
        }

        public void Draw(SpriteBatch spriteBatch, Viewport viewport)
        {
            spriteBatch.Begin();
            //Title
            spriteBatch.Draw(CreepGame.title, CreepGame.viewportRec, Color.White);

            for (int i = 0; i < boxes.Length; i++)
            {
                if (this.inNext == true)
                {
                    if (boxes[i].Contains(CreepGame.curMousePt()))
                    {
                        spriteBatch.Draw(CreepGame.menu2_hover[i], boxes[i], Color.White);
                    }
                    else
                    {
                        spriteBatch.Draw(CreepGame.menu2[i], boxes[i], Color.White);
                    }
                }
                else
                {
                    if (boxes[i].Contains(CreepGame.curMousePt()))
                    {
                        spriteBatch.Draw(CreepGame.menu_hover[i], boxes[i], Color.White);
                    }
                    else
                    {
                        spriteBatch.Draw(CreepGame.menu[i], boxes[i], Color.White);
                    }
                }
            }

            smoke.Draw(spriteBatch);
            spriteBatch.Draw(CreepGame.pointer, new Rectangle(Mouse.GetState().X, Mouse.GetState().Y, CreepGame.pointer.Width, CreepGame.pointer.Height), Color.White);
            spriteBatch.End();
        }

        /// <summary>
        /// In main mode, index 0 switches to level select, 1 and 2 open the high-score and help
        /// states, and any other index returns null. In level-select mode, 3 goes back and 0 to 2
        /// start a game.
        /// </summary>
        private IGameState getNewState(int index)
        {
            if (inNext == false)
            {
                if (index == 0)
                {
                    this.inNext = true;
                    CreepGame.playVoiceover(CreepGame.difficulty);
                    return this;
                }
                else if (index == 1)
                {
                    CreepGame.playVoiceover(CreepGame.high_score_sfx);
                    return new HighScoreState();
                }
                else if (index == 2)
                {
                    CreepGame.playVoiceover(CreepGame.instructions);
                    return new HelpState();
                }
                else
                {
                    CreepGame.playVoiceover(CreepGame.dontfail);
                    // Thread.Sleep blocks the game loop for the clip's full length before null is
                    // returned.
                    Thread.Sleep(CreepGame.dontfail.Duration);
                    return null;
                }
            }
                // go to next, which is the level select screen
            else
            {
                if (index == 3)
                {
                    CreepGame.playVoiceover(CreepGame.main_menu);
                    this.inNext = false;

                    return this;
                }

                else
                {
                    // Indices 0, 1 and 2 map to boards of 15, 20 and 25 cells per side.
                    GameBoard board = null;

                    if (index == 0)
                    {
                        //15x15
                        board = new GameBoard(15);
                    }
                    if (index == 1)
                    {
                        //20x20
                        board = new GameBoard(20);
                    }
                    if (index == 2)
                    {
                        //25x25
                        board = new GameBoard(25);
                    }


                    // Default path: one cell for each i from 0 to dimension - 1, all at dimension
                    // / 2. For a 15 board that is 15 cells, all at 7.
                    List<Cell> temp = new List<Cell>();

                    for (int i = 0; i < board.dimension; i++)
                    {
                        temp.Add(new Cell(i, board.dimension / 2));
                    }

                    board.Path = temp;

                    // A new game starts with no towers.
                    List<Tower> towers = new List<Tower>();

                    CreepGame.playVoiceover(CreepGame.beginEdit[0]);

                    // The splash state receives the board with its default path and the empty
                    // tower list, with 20 as splashTime.
                    int splashTime = 20;
                    return new HelpSplashState(splashTime, board, towers);
                }
            }
        }

        private void UpdateSmokePlume(float dt)
        {
            timeTillPuff -= dt;

            if (timeTillPuff < 0)
            {
                Vector2 pos = Vector2.Zero;

                // Puffs at the cursor, offset by half the pointer size, at most once per frame and
                // every 0.25 s.
                pos.X = CreepGame.curMousePt().X + (CreepGame.pointer.Width / 2f);
                pos.Y = CreepGame.curMousePt().Y + (CreepGame.pointer.Height / 2f);

                smoke.AddParticles(pos);
                timeTillPuff = puffTimer;
            }
        }
    }
}
