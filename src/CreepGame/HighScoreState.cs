/*
 * Shows the high-score screen as a game state. Update stays on this screen until a discrete left
 * click lands inside the back button; it then plays the main-menu voiceover and switches to a new
 * MenuState. Draw renders the background, then the level and score of the first three high-score
 * entries at fixed screen points. After that it draws the back button, swapping in its hover image
 * while the mouse is over it, and the pointer last so it sits on top.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;

namespace CreepGame {
  public class HighScoreState : IGameState {
    Rectangle backRect;
    public HighScoreState() {
      // The back button is 40 px from the left with its bottom edge on the window's bottom, sized
      // to the button texture.
      backRect = new Rectangle( 40, CreepGame.winDimY - CreepGame.menu2[3].Height, CreepGame.menu2[3].Width, CreepGame.menu2[3].Height );
    }
    public IGameState Update( GameTime gameTime ) {
      // Both the hit test and the click check must pass, so hovering alone never leaves the
      // screen.
      if( backRect.Contains( CreepGame.curMousePt() ) && CreepGame.gotDiscreteLeftClick() ) {
        CreepGame.playVoiceover( CreepGame.main_menu );
        return new MenuState();
      }
      return this;
    }

    public void Draw( SpriteBatch spriteBatch, Viewport viewport ) {
      spriteBatch.Begin();
      spriteBatch.Draw(CreepGame.high_scores,CreepGame.viewportRec, Color.White);
      // Assumes the high-score list holds at least three entries, since indexes 0 to 2 are read
      // directly.
      CreepGame.drawString( spriteBatch, CreepGame.HighScores.HighScores[ 0 ].Level.ToString(), new Point( 540, 205 ), 1f, Color.Yellow );
      CreepGame.drawString( spriteBatch, CreepGame.HighScores.HighScores[ 1 ].Level.ToString(), new Point( 540, 350 ), 1f, Color.Yellow );
      CreepGame.drawString( spriteBatch, CreepGame.HighScores.HighScores[ 2 ].Level.ToString(), new Point( 540, 510 ), 1f, Color.Yellow );

      CreepGame.drawString( spriteBatch, CreepGame.HighScores.HighScores[ 0 ].Score.ToString(), new Point( 875, 205 ), 1f, Color.LightGreen );
      CreepGame.drawString( spriteBatch, CreepGame.HighScores.HighScores[ 1 ].Score.ToString(), new Point( 875, 350 ), 1f, Color.LightGreen );
      CreepGame.drawString( spriteBatch, CreepGame.HighScores.HighScores[ 2 ].Score.ToString(), new Point( 875, 510 ), 1f, Color.LightGreen );
     
      

      // The same rectangle test as Update picks the normal or hover button image.
      if( !backRect.Contains( CreepGame.curMousePt() ) ) {
        spriteBatch.Draw( CreepGame.menu2[ 3 ], backRect, Color.White );
      }
      else {
        spriteBatch.Draw( CreepGame.menu2_hover[ 3 ], backRect, Color.White );
      }

      spriteBatch.Draw( CreepGame.pointer,
              new Rectangle( Mouse.GetState().X,
                             Mouse.GetState().Y,
                             CreepGame.pointer.Width, CreepGame.pointer.Height ),
                              Color.White );
      spriteBatch.End();
    }

    /// <summary>
    /// Draws a score with one number texture per decimal digit, each 36x49 px, moving right by one
    /// width per digit; 407 draws textures 4, 0 and 7 at x, x+36 and x+72.
    /// </summary>
    private void DrawHighScore( int score, SpriteBatch spriteBatch,Vector2 vector2) {
      int width = 36;
      int height = 49;
      Rectangle digitRectangle = new Rectangle((int)vector2.X, (int)vector2.Y, width, height);
      char[] digits = score.ToString().ToCharArray();
      for( int i = 0; i < digits.Length; i++ ) {
        spriteBatch.Draw( CreepGame.numbers[ Int16.Parse( digits[ i ].ToString() ) ], digitRectangle, Color.White );
        digitRectangle.X = digitRectangle.X + width;
      }
    }
  }
}
