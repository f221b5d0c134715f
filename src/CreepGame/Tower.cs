/*
 * Models a tower on a grid cell with a Manhattan-distance range and a reload countdown. CanHit
 * checks a creep against the tower, AddHit queues it, Kill fires at the queued creep furthest
 * along the path and starts reloading, and Reload counts the delay down.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace CreepGame {
  public class Tower {
    public int Row { get; private set; }
    public int Column { get; private set; }
    public int Range { get; private set; }
    private int reloadStatus;
    private int reloadRate;
    private List<Creep> killableCreeps;

    public bool isFiring { get; set; }

    public Tower( int row, int col, int range ) {
      Row = row;
      Column = col;
      Range = range;
      killableCreeps = new List<Creep>();
      reloadRate = 3;
      reloadStatus = 0;
      isFiring = false;
    }

    public bool CanHit( Creep creep, List<Cell> path ) {
      // No creep is hittable while reloading, so nothing gets queued until the countdown reaches
      // 0.
      if( reloadStatus != 0 )
        return false;

      // Assumes the creep's Position is a valid index into path. Distance is rows plus columns: a
      // tower at (2,3) reaches a creep on cell (4,5) when the range is at least 2+2=4.
      int distance = path[creep.Position].c - Column;

      int height = path[creep.Position].r - Row;
      height = Math.Abs( height );
      distance = Math.Abs( distance );
      if( (height + distance) <= Range )
        return true;

      return false;
    }

    public void AddHit( Creep creep ) {
      killableCreeps.Add( creep );
    }

    public void RemoveHit( Creep creep ) {
      if(killableCreeps.Contains(creep))
        killableCreeps.Remove( creep );
    }

    /// <summary>
    /// Picks the queued creep with the highest Position; on a tie the earliest queued one wins
    /// because the comparison is strict.
    /// </summary>
    public Creep Kill() {
      Creep targeted = null;
      foreach( Creep temp in killableCreeps ) {
        if( targeted == null ) {
          targeted = temp;
        }
        if( targeted.Position < temp.Position ) {
          targeted = temp;
        }
      }
      // Reload starts only when a shot is fired, so with a rate of 3 it takes three Reload calls
      // before CanHit can succeed again.
      if( targeted != null )
        reloadStatus = reloadRate;

      // The queue is emptied even when nothing was fired, so creeps must be re-added before every
      // Kill.
      killableCreeps.Clear();
      return targeted;
    }

    public void Reload() {
      if( reloadStatus != 0 )
        reloadStatus--;
    }
  }
}
