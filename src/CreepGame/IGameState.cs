/*
 * States share one interface: Update returns the state to run next, which is itself to stay put,
 * and Draw renders that state. SplashState runs a countdown that ends after a set number of
 * seconds or on any discrete click, but its own Update always returns itself. HelpSplashState
 * builds on it to show the help image and then hand its board and towers to a new EditState.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;

namespace CreepGame {
  public interface IGameState {
    IGameState Update( GameTime gameTime ); // process input
    void Draw( SpriteBatch spriteBatch, Viewport viewport );
  }

  public enum TileState {
    Terrain,
    Path,
    Tower
  }

  public class SplashState : IGameState {
    protected bool DoneWithSplash { get; set; }
    private int splashTime; //seconds
    private double startTime;
    private double timeLeft;
    
    public SplashState( int splashTime ) {
      DoneWithSplash = false;
      startTime = -1;
      this.splashTime = splashTime;
      timeLeft = 0;
    }

    public virtual IGameState Update( GameTime gameTime ) {
      // -1 marks that timing has not started, so the countdown begins on the first Update rather
      // than at construction.
      if( startTime == -1 )
        startTime = gameTime.TotalGameTime.TotalSeconds;
      if( gameTime.TotalGameTime.TotalSeconds - startTime >= splashTime )
        DoneWithSplash = true;

      if( CreepGame.gotDiscreteLeftClick() || CreepGame.gotDiscreteRightClick() ) {
        DoneWithSplash = true;        
      }
      // Despite its name this holds elapsed seconds; Draw subtracts it from splashTime to get what
      // remains.
      timeLeft = gameTime.TotalGameTime.TotalSeconds - startTime;
      // The base never leaves on its own; subclasses read DoneWithSplash to choose the next state.
      return this;
    }

    // Override splash draw to draw your splash graphics
    public virtual void Draw( SpriteBatch spriteBatch, Viewport viewport ) {
      // Keeps a 10% margin on every side: a 1280x720 viewport gives (128, 72, 1024, 576).
      Rectangle splashRect = new Rectangle( (int)( viewport.Width * 0.1f ),
                                        (int)( viewport.Height * 0.1f ),
                                        (int)( viewport.Width * 0.8f ),
                                        (int)( viewport.Height * 0.8f ) );
      spriteBatch.Begin();

      // With splashTime 5 and 2.3 s elapsed, this shows "wait 2.7", placed at the rectangle's
      // right edge and 75 px above its top.
      CreepGame.drawString(spriteBatch, "Click to close or wait " + (splashTime-timeLeft).ToString("0.0"),
        new Point(splashRect.X + splashRect.Width, splashRect.Y - 75), 0.75f, Color.White);

      spriteBatch.Draw( CreepGame.pointer,
            new Rectangle( Mouse.GetState().X,
                           Mouse.GetState().Y,
                           CreepGame.pointer.Width, CreepGame.pointer.Height ),
                            Color.White );

      spriteBatch.End();
    }
  }

  public class HelpSplashState : SplashState {
    GameBoard board;
    List<Tower> towers;

    public HelpSplashState( int splashTime, GameBoard board, List<Tower> towers )
      : base( splashTime ) {
      this.board = board;
      this.towers = towers;
    }

    public override IGameState Update( GameTime gameTime ) {
      base.Update( gameTime );
      // The transition happens on the same Update in which the timer runs out or the click
      // arrives.
      if( DoneWithSplash )
        return new EditState( board, towers, 30, 0, 1);

      return this;
    }

    public override void Draw( SpriteBatch spriteBatch, Viewport viewport ) {
      Rectangle splashRect = new Rectangle( (int)( viewport.Width * 0.1f ),
                                            (int)( viewport.Height * 0.1f ),
                                            (int)( viewport.Width * 0.8f ),
                                            (int)( viewport.Height * 0.8f ) );
      spriteBatch.Begin();
      spriteBatch.Draw( CreepGame.helpScreen, splashRect, Color.White );
      spriteBatch.End();
      // The base call runs as a second batch after the help image, so the countdown text and
      // pointer draw on top of it.
      base.Draw( spriteBatch, viewport );

    }
  }
}
