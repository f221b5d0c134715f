/*
 * Places a tower on the terrain tile that covers the most path cells within a Manhattan range.
 */
using System;
using System.Linq;


namespace CreepGame
{
    public class TowerGenerator
    {
        /// <summary>
        /// Scores each Terrain tile by the number of path cells at Manhattan distance 1 to range.
        /// With range 2, path cells at distances 1, 2 and 3 give a score of 2. The strict &gt;
        /// keeps the first best tile in row-major order. If no tile scores above 0, the tower goes
        /// at row 0, column 0.
        /// </summary>
        public static Tower Generate(GameBoard board, int range)
        {
            int maxCells = 0;
            int maxR = 0;
            int maxC = 0;
            int[,] grid = new int[board.dimension, board.dimension];

            for (int r = 0; r < board.dimension; ++r)
            {
                for (int c = 0; c < board.dimension; ++c)
                {
                    if (board.GetState(r, c) == TileState.Terrain)
                    {
                        grid[r, c] = 0;

                        for (int i = 0; i < board.Path.Count; ++i)
                        {
                            int distance = Math.Abs(board.Path.ElementAt(i).c - c) + Math.Abs(board.Path.ElementAt(i).r - r);
                            if (distance <= range && distance != 0 )
                            {
                                ++grid[r, c];
                            }
                        }

                        if (grid[r, c] > maxCells)
                        {
                            maxCells = grid[r, c];
                            maxR = r;
                            maxC = c;
                        }
                    }
                }
            }

            return new Tower(maxR, maxC, range);
        }


    }
}
