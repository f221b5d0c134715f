/*
 * Drives real game states through Drive, one test a job: menu pages, the help splash, high-score
 * saving, the path editor, a running wave and the speed buttons. At turns a board cell into the
 * pixel at its centre, and Paint holds a mouse button there for two frames. Assertions read
 * private fields by name, such as currentLevel and invalidCells.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace CreepGame.Tests {
  /// <summary>
  /// One test a job. Menu buttons sit at x 40, 280, 520 and 760 (200 wide) and y 800 to 900; on
  /// a 15 board a cell is 53 pixels and the board starts at (200, 100).
  /// </summary>
  [Collection( "game" )]
  public class JobTests {
    readonly CreepGame game;

    public JobTests( GameFixture fixture ) {
      game = fixture.Game;
    }

    public static GameBoard Column() {
      GameBoard board = new GameBoard( 15 );
      board.Path = Enumerable.Range( 0, 15 ).Select( r => new Cell( r, 7 ) ).ToList();
      return board;
    }

    /// <summary>
    /// Down column 3 to row 7, across, and down column 5.
    /// </summary>
    public static List<Cell> Bent() {
      // Gives 17 cells; index 8 is the corner (7, 4) that the editor test erases and repaints.
      return Enumerable.Range( 0, 8 ).Select( r => new Cell( r, 3 ) ).Append( new Cell( 7, 4 ) )
        .Concat( Enumerable.Range( 7, 8 ).Select( r => new Cell( r, 5 ) ) ).ToList();
    }

    static Point At( Cell cell ) {
      // For cell (7, 4) this gives x 200 + 212 + 26 = 438 and y 100 + 371 + 26 = 497.
      return new Point( 200 + cell.c * 53 + 26, 100 + cell.r * 53 + 26 );
    }

    static void Paint( IGameState edit, Cell cell, bool erase = false ) {
      for( int i = 0; i < 2; i++ )
        Drive.Frame( edit, At( cell ).X, At( cell ).Y, left: !erase, right: erase );
    }

    public static IEnumerable<(int, int)> Cells( IEnumerable<Cell> cells ) {
      return cells.Select( c => (c.r, c.c) );
    }

    [Fact]
    public void GameStartsAtTheMainMenuWithItsContentLoaded() {
      Assert.IsType<MenuState>( Drive.Field<IGameState>( game, "currentState" ) );
      Assert.Equal( new Rectangle( 0, 0, 1000, 900 ), CreepGame.viewportRec );
      Assert.Equal( 1f, CreepGame.boardScale );
      Assert.All( CreepGame.letters, Assert.NotNull );
      Assert.NotNull( CreepGame.beginEdit[ 4 ] );
    }

    [Fact]
    public void MenuTurnsToTheSizePageAndBackAndQuits() {
      MenuState menu = new MenuState();
      // The first and fourth buttons keep returning the same MenuState, which swaps its page in
      // place; the second button (x 340) opens the high scores.
      Assert.Same( menu, Drive.Click( menu, 100, 850 ) );
      Assert.Same( menu, Drive.Press( menu, Keys.Escape ) );
      Assert.Same( menu, Drive.Click( menu, 100, 850 ) );
      Assert.Same( menu, Drive.Click( menu, 860, 850 ) );
      Assert.IsType<HighScoreState>( Drive.Click( menu, 340, 850 ) );

      // On the main page, Escape and the fourth button return null instead of a state.
      Assert.Null( Drive.Press( new MenuState(), Keys.Escape ) );
      Assert.Null( Drive.Click( new MenuState(), 860, 850 ) );
    }

    [Fact]
    public void HelpOpensFromTheMenuAndGoesBack() {
      IGameState help = Drive.Click( new MenuState(), 600, 850 );
      Assert.IsType<HelpState>( help );
      Assert.IsType<MenuState>( Drive.Click( help, 100, 850 ) );
    }

    [Fact]
    public void GameOverKeepsAHigherScoreThatTheHighScoreScreenReads() {
      Assert.IsType<MenuState>( Drive.Click( new HighScoreState(), 100, 850 ) );

      File.Delete( Drive.ScoreFile );
      CreepGame.HighScores = new HighScoreData();
      // With the score file gone, the default for size 20 is 100, so 120 replaces it; a fresh
      // HighScoreData reads the new entry back from the file.
      new GameOverState( 120, 6, 20 );
      HighScore kept = new HighScoreData().HighScores[ 1 ];
      Assert.Equal( (20, 6, 120), (kept.Dimension, kept.Level, kept.Score) );
    }

    [Fact]
    public void NewGameShowsTheHelpSplashThenTheFirstLevel() {
      MenuState menu = new MenuState();
      Drive.Click( menu, 100, 850 );
      IGameState splash = Drive.Click( menu, 100, 850 );
      Assert.IsType<HelpSplashState>( splash );

      IGameState edit = Drive.Click( splash, 500, 500 );
      Assert.IsType<EditState>( edit );
      Assert.Equal( 1, Drive.Field<int>( edit, "currentLevel" ) );
      Assert.Equal( 30, Drive.Field<int>( edit, "numCreeps" ) );
      Assert.Equal( Cells( Column().Path ), Cells( Drive.Field<GameBoard>( edit, "board" ).Path ) );

      IGameState waiting = new HelpSplashState( 20, Column(), new List<Tower>() );
      Assert.Same( waiting, Drive.Frame( waiting, 0, 0 ) );
      // A 0.016 s frame leaves the splash in place; a 20 second frame moves on to the editor with
      // no click.
      Assert.IsType<EditState>( Drive.Frame( waiting, 0, 0, seconds: 20 ) );
    }

    [Fact]
    public void EditorPaintsErasesClearsAndStartsTheWaveOnTheSortedPath() {
      GameBoard board = Column();
      EditState edit = new EditState( board, new List<Tower>(), 30, 0, 1 );
      Drive.Click( edit, 100, 630 );
      Assert.Empty( Drive.Field<List<Cell>>( edit, "selectedPath" ) );

      // Painted from the far end.
      List<Cell> bent = Bent();
      foreach( Cell cell in Enumerable.Reverse( bent ) )
        Paint( edit, cell );
      Drive.Frame( edit, At( bent[ 8 ] ).X, At( bent[ 8 ] ).Y );
      Paint( edit, bent[ 8 ], erase: true );
      Assert.Same( edit, Drive.Press( edit, Keys.Enter ) );
      // Erasing the corner leaves (7, 5) and (7, 3) with one path neighbour each, so Enter keeps
      // the editor open and lists them.
      Assert.Equal( new[] { (7, 5), (7, 3) }, Cells( Drive.Field<List<Cell>>( edit, "invalidCells" ) ) );

      Paint( edit, bent[ 8 ] );
      IGameState wave = Drive.Press( edit, Keys.Enter );
      Assert.IsType<ActionState>( wave );
      // Under a second of the 25 spent: multiplier 3 (4 only at the very start).
      Assert.Equal( 3, Drive.Field<int>( wave, "mult" ) );
      // Although painted from the far end, the path handed to the wave runs from row 0 in Bent's
      // order.
      Assert.Equal( Cells( bent ), Cells( board.Path ) );

      // The button at y 510 starts the wave at once; a single 26 second frame passes the 25 second
      // limit and starts it with multiplier 1.
      Assert.IsType<ActionState>( Drive.Click( new EditState( board, new List<Tower>(), 30, 0, 1 ), 100, 510 ) );
      IGameState late = Drive.Frame( new EditState( board, new List<Tower>(), 30, 0, 1 ), 0, 0, seconds: 26 );
      Assert.Equal( 1, Drive.Field<int>( late, "mult" ) );
    }

    [Fact]
    public void WaveMovesCreepsAndSendsThoseThroughToTheNextLevel() {
      GameBoard board = Column();
      List<Tower> towers = new List<Tower>();
      ActionState wave = new ActionState( board, towers, 2, 10, 3, 2 );
      List<Creep> creeps = Drive.Field<List<Creep>>( wave, "creeps" );
      Drive.Frame( wave, 0, 0 );
      // Each 0.301 s frame advances the wave one step: the first puts a creep at position 0, the
      // second moves it to 1 and spawns the next.
      Drive.Frame( wave, 0, 0, seconds: 0.301 );
      Assert.Equal( new[] { 0 }, creeps.Select( c => c.Position ) );
      Drive.Frame( wave, 0, 0, seconds: 0.301 );
      Assert.Equal( new[] { 1, 0 }, creeps.Select( c => c.Position ) );

      IGameState next = wave;
      // Both creeps must pass the 15 cells of the column; the loop stops at the first frame that
      // returns another state.
      for( int i = 0; i < 20 && next == wave; i++ )
        next = Drive.Frame( wave, 0, 0, seconds: 0.301 );
      Assert.IsType<EditState>( next );
      Assert.Equal( 2 + 3 * 2, Drive.Field<int>( next, "numCreeps" ) );
      Assert.Equal( 10 + 2 * 2, Drive.Field<int>( next, "totalScore" ) );
      Assert.Equal( 4, Drive.Field<int>( next, "currentLevel" ) );
      // The finished wave adds one generated tower, at the tile the TowerGenerator test expects on
      // this column, and marks it on the board.
      Tower tower = Assert.Single( towers );
      Assert.Equal( (1, 6), (tower.Row, tower.Column) );
      Assert.Equal( TileState.Tower, board.GetState( 1, 6 ) );
    }

    [Fact]
    public void WaveWithEveryCreepKilledIsGameOver() {
      // The tower at (0, 8) is one tile from the path's first cell (0, 7), so the lone creep dies
      // on its first step.
      ActionState wave = new ActionState( Column(), new List<Tower> { new Tower( 0, 8, 2 ) }, 1, 0, 1, 1 );
      Drive.Frame( wave, 0, 0 );
      Assert.IsType<GameOverState>( Drive.Frame( wave, 0, 0, seconds: 0.301 ) );
    }

    [Fact]
    public void SpeedButtonsKeepTheTickWithin30And300() {
      ActionState wave = new ActionState( Column(), new List<Tower>(), 5, 0, 1, 1 );
      // y 390 slows the tick and y 490 speeds it up, in steps of 90 ms, with 30 as the floor and
      // 300 as the ceiling; the last click gives 30 + 90 = 120.
      Drive.Click( wave, 100, 390 );
      Assert.Equal( 300, wave.TICK );
      foreach( int tick in new[] { 210, 120, 30, 30 } ) {
        Drive.Click( wave, 100, 490 );
        Assert.Equal( tick, wave.TICK );
      }
      Drive.Click( wave, 100, 390 );
      Assert.Equal( 120, wave.TICK );
    }
  }
}
