/*
 * Tracks a creep as an index along the path, which MoveForward advances by one step.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;

namespace CreepGame {
  public class Creep {
    public int Position { get; private set; }
    public bool animation;

    public Creep() {
      Position = 0;

      animation = false;
    }

    public void MoveForward() {
      Position += 1;
    }

    /// <summary>
    /// Creeps at the same path index compare equal, so list Contains and Remove can match a
    /// different creep at that step.
    /// </summary>
    public override bool Equals( object obj ) {
      Creep a = ( Creep ) obj;
      return a.Position == this.Position;
    }

    public override int GetHashCode() {
      return Position;
    }
  }
}
