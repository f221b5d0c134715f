/*
 * Runs one wave of the creep game. Each Update either advances the wave by a whole tick or,
 * between ticks, computes a 0 to 1 progress fraction that Draw uses to slide creeps between path
 * cells. On a tick, creeps step along board.Path and a creep past the path's end scores. One
 * queued creep enters, towers register hits on creeps in range, and each tower may kill one creep,
 * spawning explosion and smoke particles where it was. The minus and plus buttons change the tick
 * length TICK, and clouds drift across on their own clock. The wave ends in GameOverState if
 * nothing scored, or in EditState with one generated tower added once queue and board are empty;
 * Escape or the bottom-left button returns to MenuState.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using ParticleEffects;

namespace CreepGame
{
    public class ActionState : IGameState
    {
        private GameBoard board;
        private List<Tower> towers;
        private List<Creep> creeps;
        /// <summary>
        /// numCreeps is the wave size as given; creepsInQueue counts down from it as creeps enter,
        /// and creepsScored counts creeps that went past the path's end.
        /// </summary>
        private int numCreeps;
        private int creepsInQueue;
        private int creepsScored;
        private Rectangle boardRec = CreepGame.boardrec;
        private int totalScore;
        private int currentLevel;
        /// <summary>
        /// Tick length in milliseconds stays between minTick and maxTick; a larger TICK means
        /// slower creeps.
        /// </summary>
        private static int maxTick = 300;
        public int TICK = maxTick;
        private int minTick = 30;
        private double lastTick;
        private Rectangle[] buttons;
        /// <summary>
        /// Fraction of the current tick already elapsed, from 0 to 1, used to place creeps between
        /// two cells.
        /// </summary>
        private float progress;
        private int mult;
        private int bWidth;
        private int bHeight;
        private Random rng = new Random();
        private ExplosionParticleSystem deathParticles;
        private ExplosionSmokeParticleSystem smoke;
        private List<Cloud> clouds = new List<Cloud>();
        /// <summary>
        /// Width and height in pixels of one board cell, set in the constructor.
        /// </summary>
        float dx;
        float dy;
        
        public ActionState(GameBoard board, List<Tower> towers, int numCreeps, int totalScore, int currentLevel, int multiplier)
        {
            this.board = board;

            this.towers = towers;
            foreach (Tower tower in towers)
            {
                this.board.SetState(TileState.Tower, tower.Row, tower.Column);
            }

            this.creeps = new List<Creep>(numCreeps);
            this.numCreeps = numCreeps;
            this.creepsInQueue = numCreeps;
            this.creepsScored = 0;

            this.totalScore = totalScore;
            this.currentLevel = currentLevel;

            // -1 means the wave has not started; the first Update sets it to the current game
            // time.
            this.lastTick = -1.0;

            this.progress = 0.0f;
            this.mult = multiplier;
            bWidth = CreepGame.minus.Width;
            bHeight = CreepGame.minus.Height;

            // Size of one cell, e.g. a 600-pixel board with dimension 15 gives 40 pixels.
            dy = boardRec.Height / board.dimension;
            dx = boardRec.Width / board.dimension;

            // Particle scale 225 / dimension² is 1 at dimension 15 and grows on coarser boards,
            // e.g. 2.25 at dimension 10.
            deathParticles = new ExplosionParticleSystem(3, CreepGame.explosion, 225f/(board.dimension * board.dimension));
            smoke = new ExplosionSmokeParticleSystem(15, CreepGame.smoke, 225f / (board.dimension * board.dimension));

            // buttons[0] is minus and buttons[1] is plus, both centred in the side panel and sized
            // from the minus texture; the last entry is the 200x160 exit button in the bottom-left
            // corner, which Update finds through buttons.Length-1.
            buttons = new Rectangle[] {new Rectangle((CreepGame.panelSizeX-CreepGame.minus.Width)/2, 350, bWidth, bHeight), 
                                    new Rectangle((CreepGame.panelSizeX- CreepGame.plus.Width)/2, 450, bWidth, bHeight), 
                                    new Rectangle(0, CreepGame.winDimY-160, 200, 160)};
        }

        /// <summary>
        /// Returns the state to run next: this state while the wave continues, otherwise a menu,
        /// game-over or edit state.
        /// </summary>
        public IGameState Update(GameTime gameTime)
        {
            //states and logic that determines when it will end
            if (CreepGame.gotDiscreteEsc() || (buttons[buttons.Length-1].Contains(CreepGame.curMousePt()) && CreepGame.gotDiscreteLeftClick()))
            {
                CreepGame.playVoiceover(CreepGame.main_menu);
                return new MenuState();
            }
            if (buttons[0].Contains(CreepGame.curMousePt()) && CreepGame.gotDiscreteLeftClick())
            {
                // Minus lengthens the tick by 90 ms, up to 300, which slows the game.
                TICK = (int)MathHelper.Clamp(TICK + 90, minTick, maxTick);
            }
            if (buttons[1].Contains(CreepGame.curMousePt()) && CreepGame.gotDiscreteLeftClick())
            {
                // Plus shortens the tick, e.g. 300 → 210 → 120 → 30, where it stays.
                TICK = (int)MathHelper.Clamp(TICK - 90, minTick, maxTick);
            }
            if (this.lastTick == -1.0)
            {
                // Starting the clock on the first Update rather than in the constructor makes the
                // first tick fire a full TICK after play begins.
                lastTick = gameTime.TotalGameTime.TotalMilliseconds;
            }

            // The index only advances when a cloud is kept, so removing one does not skip the
            // next.
            for (int cloudIndex = 0; cloudIndex < clouds.Count; )
            {
                if (clouds.ElementAt(cloudIndex).PositionX > boardRec.Width)
                {
                    clouds.RemoveAt(cloudIndex);
                }else{
                    // X grows linearly with time since creation: a cloud with a time of 4000 ms is
                    // halfway across 2000 ms after it was made, and it is removed in the Update
                    // after it passes the board width.
                    clouds.ElementAt(cloudIndex).PositionX = (int)(boardRec.Width * ((gameTime.TotalGameTime.TotalMilliseconds - clouds.ElementAt(cloudIndex).time_created)/clouds.ElementAt(cloudIndex).time));
                    cloudIndex++;
                }
            }

            // A whole tick has passed, so the game advances one step; otherwise only progress is
            // updated.
            if (lastTick + TICK < gameTime.TotalGameTime.TotalMilliseconds)
            {
                foreach (Creep stupidCreep in creeps)
                {
                    // Creeps switch between their two sprites every tick.
                    stupidCreep.animation = !stupidCreep.animation;
                }
                progress = 0.0f;
                lastTick = gameTime.TotalGameTime.TotalMilliseconds;
                // About one tick in ten sends a cloud across the board in three to six seconds.
                if (rng.Next(10) == 0)
                {
                    clouds.Add(new Cloud(0, rng.Next(boardRec.Top, boardRec.Bottom), rng.Next(3000, 6000), lastTick));
                }

                // The scoring creep is removed after the loop, because removing from creeps while
                // enumerating it would throw.
                Creep creepToBeScored = null;

                foreach (Creep creep in creeps) //moves creeps along
                {
                    creep.MoveForward();
                    // Position equals Path.Count once a creep has stepped past the last cell; such
                    // a creep earns mult points and is not checked for hits.
                    if (creep.Position == board.Path.Count)
                    {
                        creepsScored++;
                        totalScore += mult;
                        creepToBeScored = creep;
                    }
                    else
                    {
                        foreach (Tower tower in towers) //creates hits
                        {
                            if (tower.CanHit(creep, board.Path))
                            {
                                tower.AddHit(creep);
                            }
                        }
                    }
                }

                if (creepToBeScored != null)
                {
                    creeps.Remove(creepToBeScored);
                }

                // One queued creep enters per tick and is checked at once against every tower.
                if (creepsInQueue > 0) //adds new creep to queue into play
                {
                    creepsInQueue--;
                    Creep creep = new Creep();
                    creeps.Add(creep);
                    foreach (Tower tower in towers)
                    {
                        if (tower.CanHit(creep, board.Path))
                        {
                            tower.AddHit(creep);
                        }
                    }
                }
                foreach (Tower tower in towers) //kills creeps
                {
                    // Each victim is cleared from every tower's hit list, so no other tower can
                    // kill it again this tick.
                    Creep toKill = tower.Kill();
                    foreach (Tower secondTower in towers)
                    {
                        secondTower.RemoveHit(toKill);
                    }
                    if (toKill != null)
                    {
                        //play death_squeal

                        Random rand = new Random();
                        // Only 0 and 1 play a squeal, so about half of the kills are silent.
                        int i = rand.Next(0, 4);
                        if (i == 0)
                            CreepGame.death_squeal_1.Play(.5f, .3f, 0);
                        if (i == 1)
                            CreepGame.death_squeal_2.Play(.5f, .3f, 0);

                        creeps.Remove(toKill);
                        Cell cellwhere = board.Path.ElementAt(toKill.Position);
                        Vector2 pos;
                        // progress was reset to 0 at the start of this tick, so both branches give
                        // the centre of the creep's cell, e.g. boardRec.X 200, column 3 and dx 40
                        // give x = 200 + 120 + 20 = 340.
                        if (toKill.Position + 1 < board.Path.Count)
                        {
                            Cell dst = board.Path.ElementAt(toKill.Position + 1);
                            pos = new Vector2((int)(boardRec.X + cellwhere.c * dx + (dst.c - cellwhere.c) * dx * progress+ dx / 2)
                                            , (int)(boardRec.Y + cellwhere.r * dy + (dst.r - cellwhere.r) * dy * progress + dy / 2));
                        }else{
                            pos = new Vector2((int)(boardRec.X + cellwhere.c * dx + dx / 2)
                                , (int)(boardRec.Y + cellwhere.r * dy + dy / 2));
                        }
                        deathParticles.AddParticles(pos);
                        smoke.AddParticles(pos);
                        // isFiring stays true until progress passes 0.5 in a later Update.
                        tower.isFiring = true;
                    }
                    else
                    {
                        // A tower that killed nothing this tick reloads instead.
                        tower.Reload();
                    }
                }
            }
            else
            {
                // Elapsed share of the tick, e.g. 150 ms into a 300 ms tick gives 0.5.
                progress = (float)((gameTime.TotalGameTime.TotalMilliseconds - lastTick) / TICK);
                if (progress > 0.5)
                {
                    foreach (Tower tower in towers)
                    {
                        tower.isFiring = false;
                    }
                }
            }
            deathParticles.Update(gameTime);
            smoke.Update(gameTime);
            // The wave is over and no creep scored, so the game ends.
            if ((creepsInQueue == 0 && creeps.Count == 0 && creepsScored == 0)) //if all the creeps died
            {
                return new GameOverState(totalScore, currentLevel, board.dimension);
            }
            if ((creepsInQueue == 0 && creeps.Count == 0)) //if current level complete
            {
                //commence next state
                int i = rng.Next(0, CreepGame.beginEdit.Length);
                CreepGame.playVoiceover(CreepGame.beginEdit[i]);
                // A generated tower is added and its tile is marked before the edit state takes
                // over.
                Tower tower = TowerGenerator.Generate(board, 2);
                towers.Add(tower);
                board.SetState(TileState.Tower, tower.Row, tower.Column);
                // E.g. level 2, multiplier 3 and 4 creeps scored pass 4 + 6 = 10 to the edit
                // state.
                creepsScored += currentLevel * mult;
                return new EditState(board, towers, creepsScored, totalScore, currentLevel + 1);
            }
            return this;
        }

        /// <summary>
        /// Draws creeps, clouds and particles over the board background, then the panels, buttons
        /// and pointer, in one SpriteBatch pass.
        /// </summary>
        public void Draw(SpriteBatch spriteBatch, Viewport viewport)
        {
            board.DrawBackground(boardRec, spriteBatch, towers);
            float dAngle = 0;
            spriteBatch.Begin();
            foreach (Creep creep in creeps)
            {
                
                //Position of first cell
                Cell src = board.Path.ElementAt(creep.Position);
                // A creep on the last cell uses the cell one row below as its destination, so it
                // keeps facing and moving downward.
                Cell dst = null;
                if (creep.Position != board.Path.Count - 1)
                {
                    dst = board.Path.ElementAt(creep.Position + 1);
                }else{
                    dst = new Cell(src.r+1,src.c);
                }

                if (dst != null)
                {
                    // Rotation follows the step direction: right is −π/2, left is +π/2, up is π
                    // and down is 0.
                    if (dst.c - src.c > 0)
                    {
                        dAngle = (float)(Math.PI / 2.0) * -1;
                    }
                    else if (dst.c - src.c < 0)
                    {
                        dAngle = (float)(Math.PI / 2.0);
                    }
                    else if (dst.c - src.c == 0 && dst.r - src.r < 0)
                    {
                        dAngle = (float)Math.PI;
                    }else{
                        dAngle = 0;
                    }
                }

                // Cell centre plus the share of the step already taken; because the origin is the
                // texture's centre, this point is the sprite's centre.
                Vector2 pos = new Vector2((int)(boardRec.X + src.c * dx + (dst.c - src.c) * dx * progress + dx / 2)
                    , (int)(boardRec.Y + src.r * dy + (dst.r - src.r) * dy * progress + dy / 2));

                if (creep.animation)
                {
                    spriteBatch.Draw(CreepGame.creep, new Rectangle((int)pos.X, (int)pos.Y, (int)dx, (int)dy), null, Color.White, dAngle,
                        new Vector2(CreepGame.creep.Width / 2, CreepGame.creep.Height / 2), SpriteEffects.None, 0f);
                }
                else
                {
                    spriteBatch.Draw(CreepGame.creep2, new Rectangle((int)pos.X, (int)pos.Y, (int)dx, (int)dy), null, Color.White, dAngle,
                        new Vector2(CreepGame.creep.Width / 2, CreepGame.creep.Height / 2), SpriteEffects.None, 0f);
                }
            }

            foreach (Cloud cloud in clouds)
            {
                spriteBatch.Draw(CreepGame.tower, new Vector2(cloud.PositionX, cloud.PositionY), Color.White);
            }

            deathParticles.Draw(spriteBatch);
            smoke.Draw(spriteBatch);

            // Panels are drawn after the board content so that they lie over anything drawn past
            // the board.
            spriteBatch.Draw(CreepGame.vert_action, new Rectangle(0, 0, CreepGame.panelSizeX, CreepGame.winDimY), Color.White);
            spriteBatch.Draw(CreepGame.score_frame, new Rectangle(CreepGame.panelSizeX, 0, CreepGame.winDimX - CreepGame.panelSizeX,
                    CreepGame.panelSizeY), Color.White);
            spriteBatch.Draw(CreepGame.minus, buttons[0], Color.White);
            spriteBatch.Draw(CreepGame.plus, buttons[1], Color.White);
            // The exit button shows its hover texture while the mouse is over it.
            if (buttons[2].Contains(CreepGame.curMousePt()))
            {
                spriteBatch.Draw(CreepGame.editPanel_hover[2], buttons[2], Color.White);
            }
            else
            {
                spriteBatch.Draw(CreepGame.editPanel[2], buttons[2], Color.White);
            }
            // A timeleft of -1 hides the timer during the wave.
            CreepGame.drawLevelStatus(spriteBatch, mult, numCreeps, currentLevel, totalScore, -1);

            //pointer
            spriteBatch.Draw(CreepGame.pointer, new Rectangle(CreepGame.curMousePt().X, CreepGame.curMousePt().Y,
                CreepGame.pointer.Width, CreepGame.pointer.Height), Color.White);

            spriteBatch.End();
        }
    }
}
