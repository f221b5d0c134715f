/*
 * A plain record of one high score: the board dimension, the level reached and the score.
 */
using System;

namespace CreepGame
{
    public class HighScore
    {
        public Int32 Dimension { get; set; }
        public Int32 Level { get; set; }
        public Int32 Score { get; set; }
    }
}
