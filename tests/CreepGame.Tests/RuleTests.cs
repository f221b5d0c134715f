/*
 * Checks game rules on single objects without the menu: tower range, targeting and reload, tower
 * placement, board bounds, the path walk, the high-score file, the editor's path checks and the
 * particle pool. Helpers build a creep at a position, run VerifyPath with a timeout and collect
 * the cells the editor refuses.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using ParticleEffects;
using Xunit;

namespace CreepGame.Tests {
  [Collection( "game" )]
  public class RuleTests {
    /// <summary>
    /// The fixture goes unused; it puts these tests in the shared game, whose loaded
    /// CreepGame.explosion the particle test needs.
    /// </summary>
    public RuleTests( GameFixture fixture ) {
    }

    static Creep CreepAt( int position ) {
      Creep creep = new Creep();
      for( int i = 0; i < position; i++ )
        creep.MoveForward();
      return creep;
    }

    [Fact]
    public void TowerHitsWithinManhattanRangeReloadsAndKillsTheCreepFurthestAlong() {
      List<Cell> path = new List<Cell> { new Cell( 6, 6 ), new Cell( 7, 6 ), new Cell( 7, 7 ) };
      Tower tower = new Tower( 5, 5, 2 );
      Creep[] creeps = { CreepAt( 0 ), CreepAt( 1 ), CreepAt( 2 ) };
      // Manhattan distance from (5, 5): (6, 6) is 2, within range 2; (7, 6) is 3, out of it.
      Assert.True( tower.CanHit( creeps[ 0 ], path ) );
      Assert.False( tower.CanHit( creeps[ 1 ], path ) );

      tower.AddHit( creeps[ 0 ] );
      tower.AddHit( creeps[ 2 ] );
      tower.AddHit( creeps[ 1 ] );
      // Kill picks the creep at position 2 though it was added second; three Reload calls then
      // pass before the tower can hit again.
      Assert.Same( creeps[ 2 ], tower.Kill() );
      for( int i = 0; i < 3; i++ ) {
        Assert.False( tower.CanHit( creeps[ 0 ], path ) );
        tower.Reload();
      }
      Assert.True( tower.CanHit( creeps[ 0 ], path ) );
    }

    [Fact]
    public void TowerGeneratorTakesTheFreeTileBesideMostPathCells() {
      GameBoard board = JobTests.Column();
      // (1, 6) has three path cells in range; a tile on the path itself would have four.
      Tower first = TowerGenerator.Generate( board, 2 );
      Assert.Equal( (1, 6), (first.Row, first.Column) );
      board.SetState( TileState.Tower, 1, 6 );
      Tower second = TowerGenerator.Generate( board, 2 );
      // The tiles (1, 6), (1, 8) and (2, 6) all reach three path cells; the expected picks follow
      // row, then column order among them.
      Assert.Equal( (1, 8), (second.Row, second.Column) );
    }

    [Fact]
    public void BoardRefusesTilesOutsideIt() {
      GameBoard board = new GameBoard( 15 );
      Assert.Throws<SystemException>( () => board.GetState( 15, 0 ) );
      Assert.Throws<SystemException>( () => board.GetState( 0, -1 ) );
      Assert.Throws<SystemException>( () => board.SetState( TileState.Tower, -1, 3 ) );
    }

    static bool Walk( GameBoard board ) {
      // Running the walk on a task with a 5 second wait turns a walk that never ends into a
      // failure instead of a hung run.
      Task<bool> walk = Task.Run( board.VerifyPath );
      Assert.True( walk.Wait( 5000 ), "the path walk never ended" );
      return walk.Result;
    }

    [Fact]
    public void BoardPathWalkReachesTheLastRowAndEndsAtALoop() {
      GameBoard bent = new GameBoard( 15 );
      bent.Path = JobTests.Bent();
      Assert.True( Walk( bent ) );
      GameBoard square = new GameBoard( 15 );
      square.Path = new List<Cell> { new Cell( 0, 3 ), new Cell( 1, 3 ), new Cell( 2, 3 ), new Cell( 2, 4 ), new Cell( 1, 4 ) };
      // Cells (1, 3), (2, 3), (2, 4) and (1, 4) close a square, and the path never gets past row
      // 2.
      Assert.False( Walk( square ) );
    }

    [Fact]
    public void HighScoresStartAtDefaultsAndKeepOnlyAHigherScoreForTheSameSize() {
      var defaults = new[] { (15, 3, 50), (20, 3, 100), (25, 3, 150) };
      File.Delete( Drive.ScoreFile );
      HighScoreData scores = new HighScoreData();
      Assert.Equal( defaults, scores.HighScores.Select( h => (h.Dimension, h.Level, h.Score) ) );
      File.WriteAllText( Drive.ScoreFile, "9 900 9 900\n" );
      // A line of four numbers falls back to the defaults, while the six-number line below is
      // read, its second number being the first entry's score.
      Assert.Equal( defaults, new HighScoreData().HighScores.Select( h => (h.Dimension, h.Level, h.Score) ) );
      File.WriteAllText( Drive.ScoreFile, "9 40000 3 100 3 150 \n" );
      Assert.Equal( 40000, new HighScoreData().HighScores[ 0 ].Score );

      // scores was loaded while the file was missing, so it still holds the defaults; 40 is below
      // 50 and is dropped even at level 8, 151 beats 150 and is kept, and the save writes all
      // three over the 40000 line.
      scores.SaveHighScore( new HighScore { Dimension = 15, Level = 8, Score = 40 } );
      scores.SaveHighScore( new HighScore { Dimension = 25, Level = 2, Score = 151 } );
      Assert.Equal( new[] { (15, 3, 50), (20, 3, 100), (25, 2, 151) },
                    new HighScoreData().HighScores.Select( h => (h.Dimension, h.Level, h.Score) ) );
    }

    static IEnumerable<(int, int)> Refused( IEnumerable<(int r, int c)> path ) {
      GameBoard board = new GameBoard( 15 );
      board.Path = path.Select( p => new Cell( p.r, p.c ) ).ToList();
      EditState edit = new EditState( board, new List<Tower>(), 30, 0, 1 );
      // An accepted path would return a new state, so Enter must return the editor itself here.
      Assert.Same( edit, Drive.Press( edit, Keys.Enter ) );
      return JobTests.Cells( Drive.Field<List<Cell>>( edit, "invalidCells" ) );
    }

    [Fact]
    public void EditorPathNeedsOneCellOnEachEdgeRowAndTwoNeighboursBetween() {
      IEnumerable<(int, int)> column = Enumerable.Range( 0, 15 ).Select( r => (r, 7) );
      // An extra top-row cell lists (0, 7) twice; a path stopping at row 13 is refused at its end;
      // a branch refuses both cells.
      Assert.Equal( new[] { (0, 7), (0, 7), (0, 6) }, Refused( column.Append( (0, 6) ) ) );
      Assert.Equal( new[] { (13, 7) }, Refused( column.Take( 14 ) ) );
      Assert.Equal( new[] { (5, 7), (5, 8) }, Refused( column.Append( (5, 8) ) ) );
      Assert.Equal( new[] { (0, 3), (14, 3) }, Refused( new[] { (0, 3), (14, 3) } ) );
    }

    [Fact]
    public void EditorEndsTheSortedPathOnItsLastRowCell() {
      // A closed square apart from the column passes the neighbour checks.
      GameBoard board = JobTests.Column();
      board.Path = new List<Cell> { new Cell( 5, 2 ), new Cell( 5, 3 ), new Cell( 6, 2 ), new Cell( 6, 3 ) }.Concat( board.Path ).ToList();
      Assert.IsType<ActionState>( Drive.Press( new EditState( board, new List<Tower>(), 30, 0, 1 ), Keys.Enter ) );
      Assert.Equal( (14, 7), (board.Path.Last().r, board.Path.Last().c) );
    }

    /// <summary>
    /// Records each particle the pool hands out; with one effect the pool holds maxNumParticles
    /// particles.
    /// </summary>
    class WatchedExplosion : ExplosionParticleSystem {
      public List<Particle> Emitted = new List<Particle>();

      public WatchedExplosion() : base( 1, CreepGame.explosion, 1f ) {
      }

      protected override void InitializeParticle( Particle p, Vector2 where ) {
        base.InitializeParticle( p, where );
        Emitted.Add( p );
      }
    }

    [Fact]
    public void ParticlesComeInBurstsFromThePoolAndDieAfterTheirLifetime() {
      // One effect of 20 to 25 particles, each living 0.25 to 0.5 seconds.
      WatchedExplosion explosion = new WatchedExplosion();
      explosion.AddParticles( Vector2.Zero );
      Assert.InRange( explosion.Emitted.Count, 20, 25 );
      explosion.AddParticles( Vector2.Zero );
      // The first burst takes at least 20 of the 25, so the second, asking for 20 or more, drains
      // the rest: 25 distinct particles in all.
      Assert.Equal( 25, explosion.Emitted.Distinct().Count() );

      explosion.Update( new GameTime( TimeSpan.Zero, TimeSpan.FromSeconds( 0.2 ) ) );
      Assert.All( explosion.Emitted, p => Assert.True( p.Active ) );
      // 0.2 s is under every lifetime; 0.2 + 0.31 = 0.51 s passes the longest, 0.5 s.
      explosion.Update( new GameTime( TimeSpan.Zero, TimeSpan.FromSeconds( 0.31 ) ) );
      Assert.All( explosion.Emitted, p => Assert.False( p.Active ) );

      List<Particle> before = explosion.Emitted;
      explosion.Emitted = new List<Particle>();
      explosion.AddParticles( Vector2.Zero );
      Assert.InRange( explosion.Emitted.Count, 20, 25 );
      // Dead particles return to the free queue, so a new burst reuses them rather than other
      // objects.
      Assert.Subset( before.ToHashSet(), explosion.Emitted.ToHashSet() );
    }
  }
}
