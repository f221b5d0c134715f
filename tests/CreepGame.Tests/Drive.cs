/*
 * Shares one loaded CreepGame among the test classes of the "game" collection and drives game
 * states by hand. Each Frame call overwrites CreepGame's static previous and current mouse and
 * keyboard states, then runs one Update with a clock that only moves forward. Because that input
 * state is static and shared, test parallelization is off for the whole assembly.
 */
using System;
using System.IO;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

[assembly: CollectionBehavior( DisableTestParallelization = true )]

namespace CreepGame.Tests {
  /// <summary>
  /// The real game, initialised once: its Initialize loads the content and builds the menu.
  /// </summary>
  public class GameFixture : IDisposable {
    public readonly CreepGame Game = new CreepGame();

    public GameFixture() {
      Game.RunOneFrame();
    }

    public void Dispose() {
      Game.Dispose();
    }
  }

  [CollectionDefinition( "game" )]
  public class GameCollection : ICollectionFixture<GameFixture> {
  }

  /// <summary>
  /// Feeds a state the input that CreepGame samples, one frame at a time, as CreepGame.Update
  /// does.
  /// </summary>
  public static class Drive {
    public static readonly string ScoreFile = Path.Combine( AppContext.BaseDirectory, "highScores.txt" );
    /// <summary>
    /// Static, so total game time keeps rising across every call in the run, starting from 100
    /// seconds.
    /// </summary>
    static TimeSpan now = TimeSpan.FromSeconds( 100 );

    public static IGameState Frame( IGameState state, int x, int y, bool left = false, bool right = false,
                                    Keys key = Keys.None, double seconds = 0.016 ) {
      CreepGame.prevMouseState = CreepGame.curMouseState;
      CreepGame.prevKeyState = CreepGame.curKeyState;
      CreepGame.curMouseState = new MouseState( x, y, 0, left ? ButtonState.Pressed : ButtonState.Released, ButtonState.Released,
                                                right ? ButtonState.Pressed : ButtonState.Released, ButtonState.Released, ButtonState.Released );
      CreepGame.curKeyState = new KeyboardState( key );
      TimeSpan elapsed = TimeSpan.FromSeconds( seconds );
      now += elapsed;
      return state.Update( new GameTime( now, elapsed ) );
    }

    /// <summary>
    /// A released frame comes first, then a pressed one, so the press shows up as a new click; the
    /// first frame's returned state is dropped.
    /// </summary>
    public static IGameState Click( IGameState state, int x, int y ) {
      Frame( state, x, y );
      return Frame( state, x, y, left: true );
    }

    public static IGameState Press( IGameState state, Keys key ) {
      Frame( state, 0, 0 );
      return Frame( state, 0, 0, key: key );
    }

    /// <summary>
    /// Reads a private instance field by name; with a wrong name GetField returns null and the call
    /// throws.
    /// </summary>
    public static T Field<T>( object o, string name ) {
      return (T)o.GetType().GetField( name, BindingFlags.NonPublic | BindingFlags.Instance ).GetValue( o );
    }
  }
}
