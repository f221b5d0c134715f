/*
 * Entry point: creates the game, runs its loop, and disposes it when the loop returns.
 */
namespace CreepGame {
  static class Program {
    static void Main( string[] args ) {
      using( CreepGame game = new CreepGame() ) {
        game.Run();
      }
    }
  }
}
