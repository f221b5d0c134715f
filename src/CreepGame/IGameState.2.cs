using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace CreepGame
{
  public interface IGameState
  {
    /// <summary>
    /// Returns the state to run next frame; returning this keeps the current screen.
    /// </summary>
    IGameState Update(GameTime gameTime);
    void Draw(SpriteBatch spriteBatch, Viewport viewport);
  }

  public enum TileState
  {
    Terrain,
    Path,
    Tower
  }
}
