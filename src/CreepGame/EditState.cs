/*
 * Runs the timed path-editing screen between levels. The player paints or erases path cells with
 * the mouse, and Update turns that input into the next state. Edits go to selectedPath, a copy of
 * the board's path made in the constructor, so the board keeps its old path until a submit passes
 * isValidPath. On a valid submit, sortPath orders the cells from the row-0 end to the last row,
 * and the result becomes board.Path before an ActionState starts. When the 25-second timer runs
 * out, the ActionState starts with the board's existing path and a multiplier of 1. Draw shows the
 * grid, the selected cells, the cells flagged by the last validation and a cursor that reflects
 * the button held.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using System;
using System.Collections.Generic;
using System.Linq;


namespace CreepGame
{
    public class EditState : IGameState
    {
        // Dimension variables
        private float scale = CreepGame.boardScale;
        private GameBoard board;
        private List<Tower> towers;
        private int numCreeps;
        private int totalScore;
        private int currentLevel;

        // Rectangle that holds all tiles
        private Rectangle boardRec;

        /// <summary>
        /// Score multiplier, recomputed every Update from timeLeft and handed to ActionState on a
        /// valid submit.
        /// </summary>
        private int multiplier;
        /// <summary>
        /// Seconds left to edit. It starts at 25 and drops by the frame time in each Update.
        /// </summary>
        private double timeLeft;

        // Buttons on the Edit Screen
        private Rectangle[] bRecs;

        // Variables for clicking and display
        private bool hasReleasedLeftClick;

        // Variables for selected tiles
        private List<Cell> selectedPath = new List<Cell>();
        private float dx;
        private float dy;

        // Variables for invalid tiles
        private List<Cell> invalidCells = new List<Cell>();


        /// <summary>
        /// The path is copied cell by cell, so adding or removing cells leaves the list in
        /// board.Path unchanged until a submit. The towers, creep count, score and level are only
        /// carried through to the ActionState.
        /// </summary>
        public EditState(GameBoard board, List<Tower> towers, int numCreeps, int totalScore, int currentLevel)
        {
            this.board = board;
            this.towers = towers;
            this.numCreeps = numCreeps;
            this.totalScore = totalScore;
            this.currentLevel = currentLevel;
            boardRec = CreepGame.boardrec;

            foreach (var item in board.Path)
            {
                selectedPath.Add(item);
            }

            // Both operands are integers, so the cell size is a whole-number quotient before it is
            // stored as a float.
            dx = boardRec.Width / board.dimension;
            dy = boardRec.Height / board.dimension;
            timeLeft = 25;

            // Side-panel buttons: index 0 submits the path, 1 clears it and the last returns to
            // the menu. The first two are centred across the panel width, and the last sits in the
            // bottom-left corner. Draw indexes editPanel and editPanel_hover the same way, so the
            // textures must follow this order.
            bRecs = new Rectangle[]{new Rectangle((CreepGame.panelSizeX - CreepGame.editPanel[0].Width)/2, CreepGame.winDimY - 440, CreepGame.editPanel[0].Width, CreepGame.editPanel[0].Height),
                        new Rectangle((CreepGame.panelSizeX - CreepGame.editPanel[1].Width)/2, CreepGame.winDimY - 320, CreepGame.editPanel[1].Width, CreepGame.editPanel[1].Height),
                        new Rectangle(0, CreepGame.winDimY - CreepGame.editPanel[2].Height, CreepGame.editPanel[2].Width, CreepGame.editPanel[2].Height)
            };
        }

        /// <summary>
        /// A path is valid when every cell that is not on row 0 or the last row has exactly two
        /// orthogonal neighbours in the path, and exactly one path cell, with exactly one
        /// neighbour, lies on each of those edge rows. Failing cells are collected in invalidCells
        /// so Draw can mark them orange. An empty path fails both edge checks.
        /// </summary>
        private bool isValidPath()
        {
            invalidCells.Clear();

            // to clear all invalid cells
            bool validPath = true;
            
            //A cell with 2 neighbors or something with index 0 or max dimension - 1
            for (int i = 0; i < selectedPath.Count; i++)
            {
                // Counts path cells at Manhattan distance exactly 1 from cell i. Diagonal cells
                // are not neighbours, and cell i itself (distance 0) is never counted.
                int neighbor = 0;
                for (int j = 0; j < selectedPath.Count; j++)
                {
                    if ((Math.Abs(selectedPath.ElementAt(j).c - selectedPath.ElementAt(i).c) + Math.Abs(selectedPath.ElementAt(j).r - selectedPath.ElementAt(i).r)) == 1)
                    {
                        neighbor++;

                    }
                }

                // Edge-row cells end the path, so they need one neighbour instead of two.
                bool edgeRow = (selectedPath.ElementAt(i).r == 0) || (selectedPath.ElementAt(i).r == board.dimension - 1);
                // Example on a board of dimension 15: a row-7 cell with path neighbours above and
                // below passes, while a row-0 cell with two path neighbours is flagged.
                if (neighbor != (edgeRow ? 1 : 2))
                {
                    invalidCells.Add(selectedPath.ElementAt(i));
                    validPath = false;
                }
            }

            // The edge-row counts run even when the neighbour pass has failed, so one call
            // collects every failing cell for Draw. A cell can land in invalidCells twice, which
            // only draws its orange overlay twice.
            int check = 0;

            // Only 1 path on the top
            for (int i = 0; i < selectedPath.Count; i++)
            {
                if (selectedPath.ElementAt(i).r == board.dimension - 1)
                {
                    check++;
                }
            }

            // With no cell on the last row, nothing is added to invalidCells but the check still
            // fails. With two or more, all of them are flagged.
            if (check != 1)
            {
                for (int i = 0; i < selectedPath.Count; i++)
                {
                    if (selectedPath.ElementAt(i).r == board.dimension - 1)
                    {
                        invalidCells.Add(selectedPath.ElementAt(i));
                    }
                }

                validPath = false;
            }

            check = 0;

            // Only 1 path on the bottom
            for (int i = 0; i < selectedPath.Count; i++)
            {
                if (selectedPath.ElementAt(i).r == 0)
                {
                    check++;
                }
            }

            if (check != 1)
            {
                for (int i = 0; i < selectedPath.Count; i++)
                {
                    if (selectedPath.ElementAt(i).r == 0)
                    {
                        invalidCells.Add(selectedPath.ElementAt(i));
                    }
                }

                validPath = false;
            }

            return validPath;
        }

        // SORT THEM!
        private void sortPath()
        {

            // Precondition: the path has passed isValidPath, so it is one chain with an end on row
            // 0 and an end on the last row. Each pass moves the first remaining cell that is off
            // the last row and has exactly one neighbour among the remaining cells. Removing that
            // cell leaves its successor as the new one-neighbour end, so the chain is peeled from
            // the row-0 end.
            List<Cell> newPath = new List<Cell>();
            var count = selectedPath.Count;
            // loops follows the shrinking length of selectedPath, so the inner scan stays within
            // the list after a removal.
            var loops = selectedPath.Count;

            // Trace for a straight column over rows 0 to 2 on a board of dimension 3: pass 1 moves
            // the row-0 cell and pass 2 the row-1 cell. Pass 3 finds only the row-2 cell, which is
            // on the last row, so it moves nothing.
            for (int i = 0; i < count; i++)
            {
                int j = 0;
                while (j < loops)
                {
                    //Cell is less than board.dimension - 1 && and has 1 neighbor
                    if ((selectedPath.ElementAt(j).r != board.dimension - 1) && this.hasOneNeighbor(j))
                    {
                        //Add this cell to newpath
                        newPath.Add(selectedPath.ElementAt(j));
                        selectedPath.RemoveAt(j);

                        //Go back to 0
                        j = loops;
                        // Setting j to loops ends the inner scan, and the next outer pass starts
                        // again from index 0. loops then drops by one to match the removal.
                        --loops;
                    }
                    else
                    {
                        ++j;
                    }
                }
            }

            // Adds the cell on the last row to the end (the last path cell)
            newPath.Add(selectedPath.Find(cell => cell.r == board.dimension - 1));

            // replaces the selectedPath with the sorted list
            selectedPath = newPath;
        }

        /// <summary>
        /// Counts neighbours in selectedPath as it currently stands. During sortPath, cells already
        /// moved to newPath no longer count, which is what makes the next chain cell an end.
        /// </summary>
        private bool hasOneNeighbor(Int32 index)
        {
            int neighbor = 0;
            for (int i = 0; i < selectedPath.Count; i++)
            {
                if ((Math.Abs(selectedPath.ElementAt(i).c - selectedPath.ElementAt(index).c) + Math.Abs(selectedPath.ElementAt(i).r - selectedPath.ElementAt(index).r)) == 1)
                {
                    neighbor++;
                }
            }

            if (neighbor == 1)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Handles one frame of input and returns the state to run next. It returns this to stay, a
        /// MenuState on Escape or the back button, or an ActionState on a valid submit or when the
        /// timer expires. The checks run in a fixed order, so a back click wins over clearing,
        /// editing and submitting in the same frame.
        /// </summary>
        public IGameState Update(GameTime gameTime)
        {
            // These locals hide the fields and are also whole-number quotients of the board size
            // by dimension.
            float dx = (boardRec.Width / board.dimension);
            float dy = (boardRec.Height / board.dimension);

            timeLeft -= gameTime.ElapsedGameTime.TotalSeconds;
            // Maps the remaining time to a multiplier from 4 down to 1. At 25 s it is 4; at 20 s,
            // 3.4 truncates to 3; at 12.5 s, 2.5 truncates to 2; below about 8.3 s it is 1.
            multiplier = (int)((3 * (float)timeLeft / 25.0f) + 1);


            int xRes = CreepGame.curMousePt().X;
            int yRes = CreepGame.curMousePt().Y;
            // The edited cell comes from the previous frame's mouse position, while the window
            // check and button hits use the current one. y is the row index and x the column
            // index.
            int x = (int)((CreepGame.prevMousePt().X - boardRec.X) / dx);
            int y = (int)((CreepGame.prevMousePt().Y - boardRec.Y) / dy);

            //Releases the left click so you can hold it down
            if (!CreepGame.gotAnyLeftClick())
            {
                // This flag is never set back to false, so it only blocks painting until the first
                // frame with no left button down, such as a click still held from the menu.
                this.hasReleasedLeftClick = true;
            }

            if (CreepGame.gotDiscreteEsc())
            {
                CreepGame.playVoiceover(CreepGame.main_menu);
                return new MenuState();
            }

            if (bRecs[bRecs.Length - 1].Contains(xRes, yRes) && CreepGame.gotDiscreteLeftClick())
            {
                CreepGame.playVoiceover(CreepGame.main_menu);
                return new MenuState();
            }

            //Clears Screen
            if (bRecs[1].Contains(xRes, yRes) && CreepGame.gotDiscreteLeftClick())
            {
                selectedPath.Clear();
            }

            //Set the Path
            if (boardRec.Contains(CreepGame.curMousePt()) && boardRec.Contains(CreepGame.prevMousePt()) && this.hasReleasedLeftClick)
            {
                // The current and previous mouse points must both lie on the board, so a drag
                // entering from the side panel paints nothing on its first frame there.
                if (CreepGame.gotAnyLeftClick() && CreepGame.hasFocus)
                {
                    //This is the temporary cell we are about to possibly add to the list
                    Cell temp = new Cell(y, x);


                    //Is within window
                    if (xRes > CreepGame.winDimX || yRes > CreepGame.winDimY || xRes < boardRec.X || yRes < boardRec.Y)
                    {
                        // Returning here ends the frame early, so the submit and timer checks wait
                        // for the next Update.
                        return this;
                    }

                    //See if any cells in list are equal to the new one
                    bool redundant = false;

                    // Setting i to Count ends the scan at the first match. The redundant flag
                    // keeps a cell from being added again on every frame while the button stays
                    // down over it.
                    for (int i = 0; i < selectedPath.Count; i++)
                    {
                        if ((selectedPath.ElementAt(i).c == temp.c) && (selectedPath.ElementAt(i).r == temp.r))
                        {
                            //Exit the loop early
                            i = selectedPath.Count;
                            redundant = true;
                        }
                    }

                    //If nothing redundant is in the list
                    if (!redundant)
                    {
                        //You can't add a tile on a Tower to the path
                        if (temp.c >= 0 && temp.c < board.dimension &&
                            temp.r >= 0 && temp.r < board.dimension &&
                            board.GetState(temp.r, temp.c) != TileState.Tower)
                        {
                            // Only cells with both indices in 0 to dimension - 1 are added, and
                            // tower tiles are refused.
                            selectedPath.Add(temp);
                        }
                    }
                }
                //Right click to erase stuff
                else if (CreepGame.gotAnyRightClick() && CreepGame.hasFocus)
                {
                    //This is the temporary cell we are about to possibly add to the list
                    Cell temp = new Cell(y, x);

                    // Removes only the first cell that matches the one under the mouse, then ends
                    // the loop.
                    for (int i = 0; i < selectedPath.Count; i++ )
                    {
                        if ((selectedPath.ElementAt(i).c == temp.c) && (selectedPath.ElementAt(i).r == temp.r))
                        {
                            //Removes cell
                            selectedPath.Remove(selectedPath.ElementAt(i));

                            //Exit the loop early
                            i = selectedPath.Count;
                        }
                    }
                }
            }

            //Make startState if isValidPath()
            bool buttonCheck = bRecs[0].Contains(CreepGame.curMousePt()) && CreepGame.gotDiscreteLeftClick();
            // Enter or the start button submits. An invalid path returns this with invalidCells
            // filled, so Draw marks the failures and editing can go on.
            if (CreepGame.gotDiscreteEnter() || buttonCheck)
            {
                if (isValidPath())
                {
                    // sortPath must follow a passing isValidPath, because its peeling order
                    // assumes a single chain with one end on each edge row.
                    sortPath();
                    CreepGame.playVoiceover(CreepGame.attack);
                    // make a startState
                    board.Path = selectedPath;
                    // board.Path now refers to the sorted list built by sortPath, and the
                    // ActionState gets this frame's multiplier.
                    return new ActionState(board, towers, numCreeps, totalScore, currentLevel, multiplier);
                }
                else
                {
                    // don't do anything
                    return this;
                }
            }
            else if (timeLeft <= 0)
            {
                // On timeout the edits are dropped: board.Path still holds the path from before
                // this screen, and the multiplier is fixed at 1.
                return new ActionState(board, towers, numCreeps, totalScore, currentLevel, 1);
            }

            return this;
        }

        /// <summary>
        /// Draws in layers after board.DrawBackground: tower hover, side panel and buttons, score
        /// frame and status, grid, mouse-over cell, selected cells, invalid-cell overlay and
        /// finally the cursor. Later items cover earlier ones.
        /// </summary>
        public void Draw(SpriteBatch spriteBatch, Viewport viewport)
        {
            // Unlike Update, these are float divisions. x and y still come from the previous mouse
            // point, which matches the cell that Update edits.
            var dx = (float)boardRec.Width / (float)board.dimension;
            var dy = (float)boardRec.Height / (float)board.dimension;

            int xRes = CreepGame.curMousePt().X;
            int yRes = CreepGame.curMousePt().Y;
            int x = (int)((CreepGame.prevMousePt().X - boardRec.X) / dx);
            int y = (int)((CreepGame.prevMousePt().Y - boardRec.Y) / dy);
            
            board.DrawBackground(boardRec, spriteBatch, towers);

            String timeString = timeLeft.ToString("0.0");
            String creeps = numCreeps.ToString();


            spriteBatch.Begin();

            //Draws tower hover
            for(int i = 0; i < towers.Count; i++ )
            {
                if (towers[i].Column == x && towers[i].Row == y)
                {
                    // Shown only when the mouse cell is a tower's cell. The sprite spans 5 by 5
                    // cells and is shifted 2 cells left and up, so it is centred on that tower.
                    spriteBatch.Draw(CreepGame.tower_hover, new Rectangle((int)(x * dx + boardRec.X - 2 * dx), (int)(y * dy + boardRec.Y - 2 * dy), (int)(5 * dx), (int)(5 * dy)), Color.White);
                }
            }
            
            //Draws the side panel
            spriteBatch.Draw(CreepGame.vert_edit, new Rectangle(0, 0, CreepGame.panelSizeX, CreepGame.winDimY), Color.White);

            //Draws sideBar buttons
            for (int i = 0; i < bRecs.Length; i++)
            {
                // Hover textures are indexed like bRecs, so editPanel_hover needs one entry per
                // button.
                if (bRecs[i].Contains(CreepGame.curMousePt()))
                {
                    spriteBatch.Draw(CreepGame.editPanel_hover[i], bRecs[i], Color.White);
                }

                else
                {
                    spriteBatch.Draw(CreepGame.editPanel[i], bRecs[i], Color.White);
                }
            }

            spriteBatch.Draw(CreepGame.score_frame, new Rectangle(CreepGame.panelSizeX, 0, CreepGame.winDimX - CreepGame.panelSizeX, CreepGame.panelSizeY), Color.White);
            CreepGame.drawLevelStatus(spriteBatch, multiplier, numCreeps, currentLevel, totalScore, timeLeft);

            // Draw grid
            if(board.dimension == 15)
            {
                // Only dimensions 15, 20 and 25 have a grid texture, and any other size draws no
                // grid lines.
                spriteBatch.Draw(CreepGame.grids[0], boardRec, Color.White);
            }
            else if (board.dimension == 20)
            {
                spriteBatch.Draw(CreepGame.grids[1], boardRec, Color.White);
            }
            else if (board.dimension == 25)
            {
                spriteBatch.Draw(CreepGame.grids[2], boardRec, Color.White);
            }

            //Required for hover over effect on board
            if (boardRec.Contains(CreepGame.curMousePt()))
            {
                // Tints the cell under the previous mouse point red.
                spriteBatch.Draw(CreepGame.overlay, new Rectangle((int)(x * dx + boardRec.X), (int)(y * dy + boardRec.Y), (int)dx, (int)dy), Color.Red);
            }

            //Draws selected cells
            foreach (var item in this.selectedPath)
            {

                spriteBatch.Draw(CreepGame.selected, new Rectangle((int)(item.c * dx) + boardRec.X, (int)(item.r * dy) + boardRec.Y, (int)dx, (int)dy), Color.White);
            }

            //Displays invalid cells
            foreach (var item in this.invalidCells)
            {
                // Invalid cells are drawn after the selected ones, so the orange overlay sits on
                // top. The list keeps the result of the last validation until the next submit
                // clears it.
                spriteBatch.Draw(CreepGame.overlay, new Rectangle((int)(item.c * dx) + boardRec.X, (int)(item.r * dy) + boardRec.Y, (int)dx, (int)dy), Color.Orange);
            }

            // Cursor choice: the hammer while left is held on the board, sun_ptr while right is
            // held, and the plain pointer otherwise, including before the first left release.
            if (boardRec.Contains(CreepGame.curMousePt()) && this.hasReleasedLeftClick)
            {
                if (CreepGame.gotAnyLeftClick())
                {
                    spriteBatch.Draw(CreepGame.hammer, new Rectangle(xRes - CreepGame.hammer.Width / 2, yRes, CreepGame.hammer.Width, CreepGame.hammer.Height), Color.White);
                }
                else if (CreepGame.gotAnyRightClick())
                {
                    spriteBatch.Draw(CreepGame.sun_ptr, new Rectangle(xRes - CreepGame.sun_ptr.Width / 2, yRes - CreepGame.sun_ptr.Height / 2, CreepGame.sun_ptr.Width, CreepGame.sun_ptr.Height), Color.White);
                }
                else
                {
                    spriteBatch.Draw(CreepGame.pointer, new Rectangle(xRes, yRes, CreepGame.pointer.Width, CreepGame.pointer.Height), Color.White);
                }
            }
            else
            {
                spriteBatch.Draw(CreepGame.pointer, new Rectangle(xRes, yRes, CreepGame.pointer.Width, CreepGame.pointer.Height), Color.White);
            }
            spriteBatch.End();
        }
    }
}
