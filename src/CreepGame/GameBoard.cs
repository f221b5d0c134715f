/*
 * Holds a square grid of tile states and an ordered list of path cells. The Path setter marks
 * given cells as Path tiles. VerifyPath rebuilds the list by walking adjacent Path tiles from the
 * top row and reports whether the walk reaches the bottom row. DrawBackground uses each cell's
 * neighbours in that ordered list to pick a straight or curved piece, and draws the field,
 * borders, towers and path into a pane.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CreepGame
{
    public class GameBoard
    {
        /// <summary>
        /// Ordered from the entry cell onward; DrawBackground relies on this order to choose each
        /// piece's orientation.
        /// </summary>
        List<Cell> path;
        /// <summary>
        /// Indexed [row, column], with row 0 at the top of the board.
        /// </summary>
        TileState[,] tiles;
        float scale = CreepGame.boardScale;

        /// <summary>
        /// Every tile starts as Terrain and the path list starts empty.
        /// </summary>
        public GameBoard(Int32 dimension) {
            this.dimension = dimension;
            tiles = new TileState[dimension, dimension];
            for (int i = 0; i < dimension; i++) {
                for (int j = 0; j < dimension; j++) {
                    tiles[i, j] = TileState.Terrain;
                }
            }
            path = new List<Cell>();
        }

        public Int32 dimension { get; private set; }

        /// <summary>
        /// The setter marks each given cell as Path but does not reset the cells of the previous
        /// list, so those keep their Path state.
        /// </summary>
        public List<Cell> Path {
            get {
                return path;
            }
            set {
                foreach (Cell c in value) {
                    tiles[c.r, c.c] = TileState.Path;
                }
                path = value;
            }
        }

        /// <summary>
        /// Coordinates outside 0..dimension-1 throw rather than returning a default state.
        /// </summary>
        public TileState GetState(int row, int col) {
            if (row < 0 || row >= dimension || col < 0 || col >= dimension) {
                throw new SystemException("Tried to access tile outside of the bounds.");
            }
            return tiles[row, col];
        }

        public void SetState(TileState state, int row, int col) {
            if (row < 0 || row >= dimension || col < 0 || col >= dimension) {
                throw new SystemException("Tried to access tile outside of the bounds.");
            }
            tiles[row, col] = state;
        }

        /// <summary>
        /// Only the leftmost Path tile in row 0 is tried as the start. The list is cleared and
        /// rebuilt in place, so it holds the walked cells even when the method returns false, and
        /// it returns false when row 0 has no Path tile at all.
        /// </summary>
        public bool VerifyPath() {
            for (int i = 0; i < dimension; i++) {
                if (tiles[0, i].Equals(TileState.Path)) {
                    Path.Clear();
                    Path.Add(new Cell(0, i)); //added the starter tile
                    Cell curTile = new Cell(0, i);
                    // A virtual cell above the start acts as the previous tile, so the first step
                    // cannot treat the start as having come from a real neighbour.
                    Cell prevTile = new Cell(-1, i);
                    Cell nextTile = getNextPathTile(curTile, prevTile);
                    // Stops at the first tile with no next neighbour, or at one already walked, so
                    // a loop of Path tiles ends the walk.
                    while (nextTile != null && !Path.Exists(nextTile.equals)) {
                        Path.Add(nextTile);
                        prevTile = curTile.clone();
                        curTile = nextTile.clone();
                        nextTile = getNextPathTile(curTile, prevTile);
                    }
                    // Success means the walk ended in the last row; for example, with dimension 15
                    // the final cell must be in row 14.
                    if (curTile.r == dimension - 1) {
                        return true;
                    } else {
                        return false;
                    }
                }
            }
            return false;
        }

        //helper method for verifyPath, returns the next square in the path
        //or null if there aren't any
        private Cell getNextPathTile(Cell curTile, Cell prevTile) {
            // One Cell is moved to each candidate in turn and returned as soon as a candidate
            // matches.
            Cell c = new Cell();
            c.r = curTile.r + 1;
            c.c = curTile.c;
            if (c.r < dimension && tiles[c.r, c.c].Equals(TileState.Path) && !c.equals(prevTile)) {
                return c;
            }

            c.c = curTile.c - 1;
            c.r = curTile.r;
            if (c.c >= 0 && tiles[c.r, c.c].Equals(TileState.Path) && !c.equals(prevTile)) {
                return c;
            }

            c.c = curTile.c + 1;
            c.r = curTile.r;
            if (c.c < dimension && tiles[c.r, c.c].Equals(TileState.Path) && !c.equals(prevTile)) {
                return c;
            }

            c.c = curTile.c;
            c.r = curTile.r - 1;
            if (c.r > 0 && tiles[c.r, c.c].Equals(TileState.Path) && !c.equals(prevTile)) {
                return c;
            }
            return null;
        }

        public void DrawBackground(Rectangle fieldPane, SpriteBatch sprites, List<Tower> towers) {
            // Integer division: an 800-pixel pane with dimension 15 gives 53-pixel tiles, covering
            // 795 pixels and leaving a 5-pixel strip.
            int tileSize = fieldPane.Width / dimension;

            //DRAW TILES
            sprites.Begin();

            //draw the towers
            //draw the path
            Texture2D texture;

            //drawing field background
            sprites.Draw(CreepGame.field, CreepGame.boardrec, Color.White);

            //BORDERS
            for (int c = 0; c <= dimension; c++)
            {
                // The loop runs dimension + 1 times, so the borders go one tile past the grid and
                // cover the strip left by the truncated tile size.
                sprites.Draw(CreepGame.top_border, new Rectangle(fieldPane.Left + tileSize*c, fieldPane.Top, tileSize, tileSize), Color.White);
            }

            for (int c = 0; c <= dimension; c++)
            {
                sprites.Draw(CreepGame.bottom_border, new Rectangle(fieldPane.Left + tileSize * c, fieldPane.Bottom-tileSize, tileSize, tileSize), Color.White);
            }

            //tower drawing
            foreach (Tower tow in towers)
            {
                if (tow.isFiring)
                {
                    texture = CreepGame.tower_attack;
                }
                else
                {
                    texture = CreepGame.tower;
                }
                // Towers are placed by their row and column in whole tiles from the pane's
                // top-left corner.
                sprites.Draw(texture, new Rectangle(fieldPane.Left + (tow.Column * tileSize), fieldPane.Top + (tow.Row * tileSize), tileSize, tileSize), Color.White);
            }

            //path drawing
            texture = null;
            Cell prevTile, nextTile;
            int x, y, offsetX, offsetY;
            for (int i = 0; i < Path.Count; i++)
            {
                texture = null;
                prevTile = null;
                nextTile = null;

                // The start and end cells get virtual neighbours directly above and below them, so
                // each end of the path is drawn as if it enters from the top and leaves toward the
                // bottom.
                if (i == 0) //start of the path
                {
                    prevTile = new Cell(Path[i].r - 1, Path[i].c);
                }
                else //we know we have a prev path tile
                {
                    prevTile = Path[i - 1];
                }
                if (i == Path.Count - 1) //end
                {
                    nextTile = new Cell(Path[i].r + 1, Path[i].c);
                }
                else //we know we have a next path tile
                {
                    nextTile = Path[i + 1];
                }

                //common case: straight path, no curve needed
                if (prevTile.r == nextTile.r)
                {
                    texture = CreepGame.path_lr;
                }
                else if (prevTile.c == nextTile.c)
                {
                    texture = CreepGame.path_ud;
                }
                else if (prevTile.r < nextTile.r) //regular lift
                {
                    // For example, prev (2,3), current (2,4) and next (3,4) take this branch, and
                    // because prev shares the current row, path_curve_dl is chosen.
                    if (prevTile.c < nextTile.c)
                    {
                        if (prevTile.r == Path[i].r)
                        {
                            texture = CreepGame.path_curve_dl;
                        }
                        else
                        {
                            texture = CreepGame.path_curve_ur;
                        }
                    }
                    else
                    {
                        if (prevTile.r == Path[i].r)
                        {
                            texture = CreepGame.path_curve_dr;
                        }
                        else
                        {
                            texture = CreepGame.path_curve_ul;
                        }
                    }
                }
                else // spooky lift
                {
                    if (prevTile.c < nextTile.c)
                    {
                        if (prevTile.r == Path[i].r)
                        {
                            texture = CreepGame.path_curve_ul;
                        }
                        else
                        {
                            texture = CreepGame.path_curve_dr;
                        }
                    }
                    else
                    {
                        if (prevTile.r == Path[i].r)
                        {
                            texture = CreepGame.path_curve_ur;
                        }
                        else
                        {
                            texture = CreepGame.path_curve_dl;
                        }
                    }
                }
                //draw
                x = fieldPane.Left + (Path[i].c * tileSize);
                y = fieldPane.Top + (Path[i].r * tileSize);
                offsetX = (fieldPane.Left + (Path[i].c + 1) * tileSize) - (x + tileSize) > 0 ? tileSize + 1 : tileSize;
                offsetY = (fieldPane.Top + (Path[i].r + 1) * tileSize) - (y + tileSize) > 0 ? tileSize + 1 : tileSize;
                sprites.Draw(texture, new Rectangle(x, y, offsetX, offsetY), Color.White);
            }
            sprites.End();
        }
    }
}
