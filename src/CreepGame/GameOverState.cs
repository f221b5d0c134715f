/*
 * Ends a game. The constructor records the score, level and board dimension as a high score and
 * starts the game-over voice and song. Each Update waits for Escape or a click on the centred
 * main-menu button; both stop the song and return to MenuState. Update stores the mouse state that
 * Draw then uses for the button's hover look and the pointer, so Draw shows the position read by
 * the latest Update.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace CreepGame
{
    public class GameOverState : IGameState
    {
        private int totalScore;
        private int levelReached;
        private int dimension;
        private Rectangle button;
        private MouseState mouse;
        private static float scale = CreepGame.boardScale;

        public GameOverState(int totalScore, int levelReached, int dimension)
        {
            this.totalScore = totalScore;
            this.levelReached = levelReached;
            this.dimension = dimension;

            // Centred horizontally, 300 pixels above the bottom of the window, and sized to the
            // main-menu sprite.
            button = new Rectangle((CreepGame.winDimX - CreepGame.main_menu_sprite.Width) / 2, CreepGame.winDimY - 300, CreepGame.main_menu_sprite.Width, CreepGame.main_menu_sprite.Height);

            HighScoreData data = CreepGame.HighScores;
            HighScore newScore = new HighScore();
            newScore.Dimension = dimension;
            newScore.Level = levelReached;
            newScore.Score = totalScore;

            // SaveHighScore runs once per game over, when this state is created.
            data.SaveHighScore(newScore);

            CreepGame.playVoiceover(CreepGame.nooo);
            CreepGame.playSong(CreepGame.game_over_song);
        }

        public IGameState Update(GameTime gameTime)
        {
            // Kept in a field so that Draw can use the same mouse position.
            mouse = Mouse.GetState();
            if (Keyboard.GetState().IsKeyDown(Keys.Escape))
            {
                CreepGame.playVoiceover(CreepGame.tower_offense);
                CreepGame.stopSong();
                return new MenuState();
            }
            // A discrete click, so a press that is still held on entry does not trigger it.
            if (button.Contains(new Point(mouse.X, mouse.Y)) && CreepGame.gotDiscreteLeftClick())
            {
                CreepGame.playVoiceover(CreepGame.tower_offense);
                CreepGame.stopSong();
                return new MenuState();
            }
            return this;
        }

        public void Draw(SpriteBatch spriteBatch, Viewport viewport)
        {
            spriteBatch.Begin();
            spriteBatch.Draw(CreepGame.game_over_screen, CreepGame.viewportRec, Color.White);
            if (button.Contains(new Point(mouse.X, mouse.Y)))
            {
                spriteBatch.Draw(CreepGame.main_menu_hover, button, Color.White);
            }else {
                spriteBatch.Draw(CreepGame.main_menu_sprite, button, Color.White);
            }

            spriteBatch.Draw(CreepGame.pointer, new Rectangle(mouse.X, mouse.Y,
                CreepGame.pointer.Width, CreepGame.pointer.Height), Color.White);

            spriteBatch.End();
        }
    }
}
