/*
 * A mutable row and column pair for board positions; clone copies it and equals compares both
 * fields by value.
 */
using Microsoft.Xna.Framework;

namespace CreepGame
{
    public class Cell
    {
        public int r;
        public int c;
        public Cell()
        {
            r = 0;
            c = 0;
        }
        public Cell(int row, int col)
        {
            r = row;
            c = col;
        }

        public Cell clone()
        {
            return new Cell(r, c);
        }

        /// <summary>
        /// Throws if given null, because c is dereferenced.
        /// </summary>
        public bool equals(Cell c)
        {
            if (c.r != r || c.c != this.c)
                return false;
            else
                return true;
        }
    }
}
