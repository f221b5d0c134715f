/*
 * Holds a cloud's grid position and two caller-supplied times; clouds on the same cell compare
 * equal whatever their times.
 */
namespace CreepGame {
  public class Cloud {
    public Cloud( int x, int y ,double _time, double _time_created) {
      time = _time;
      PositionX = x;
      PositionY = y;
      time_created = _time_created;
    }

    public double time { get; private set; }
    public double time_created { get; private set; }
    public int PositionX { get; set; }
    public int PositionY { get; private set; }

    public override bool Equals( object obj ) {
      Cloud a = ( Cloud ) obj;
      return (a.PositionX == this.PositionX && a.PositionY == this.PositionY);
    }

    public override int GetHashCode() {
      // (3,5) and (5,3) both hash to 6, but Equals still tells them apart.
      return PositionX ^ PositionY;
    }
  }
}
