using System;

using System.IO;

namespace CreepGame
{
    /// <summary>
    /// Best level and score for each board size, kept in a single line of text beside the game.
    /// Index 0 is 15, 1 is 20 and 2 is 25.
    /// </summary>
    [Serializable]
    public class HighScoreData
    {
        public HighScoreData()
        {
            this.HighScores = new HighScore[3];

            filename = "highScores.txt";

            // Loading happens in the constructor, so every slot is filled before any caller reads
            // HighScores.
            LoadHighScores();
        }

        public HighScore[] HighScores { get; private set; }
        string filename;

        public void SaveHighScores()
        {
            //Combines the original file location with the file name
            string fullPath = Path.Combine(AppContext.BaseDirectory, filename);

            //Clear the file so we can save fresh data
            File.Delete(fullPath);

            //This opens up a potiential file
            TextWriter stringWriter = new StreamWriter(fullPath);

            //Writes one big line of all the high scores to the file
            stringWriter.WriteLine(HighScores[0].Level.ToString() + " " + HighScores[0].Score.ToString() + " " + HighScores[1].Level.ToString() + " " + HighScores[1].Score.ToString() + " " + HighScores[2].Level.ToString() + " " + HighScores[2].Score.ToString() + " ");

            stringWriter.Close();
        }

        public void LoadHighScores()
        {
            string fullPath = Path.Combine(AppContext.BaseDirectory, filename);

            if (File.Exists(fullPath))
            {
                TextReader textReader = File.OpenText(fullPath);

                try
                {
                    string line = textReader.ReadLine();
                    // Any other field count falls back to default values. A non-numeric or
                    // out-of-range field makes int.Parse throw, and the reader is still closed.
                    String[] values = line == null ? new String[0] : line.Split(' ');
                    if(values.Length == 7)
                    {
                        this.HighScores[0] = new HighScore() { Dimension = 15, Level = int.Parse(values[0]), Score = int.Parse(values[1]) };
                        this.HighScores[1] = new HighScore() { Dimension = 20, Level = int.Parse(values[2]), Score = int.Parse(values[3]) };
                        this.HighScores[2] = new HighScore() { Dimension = 25, Level = int.Parse(values[4]), Score = int.Parse(values[5]) };
                        }
                    else
                    {
                        MakeHighScores();
                    }
                }
                finally
                {
                    textReader.Close();
                }
            }
            else
            {
                MakeHighScores();
            }
        }


        private void MakeHighScores()
        {
            // Fills only the null slots, with defaults of level 3 and a score of 50, 100 and 150
            // for sizes 15, 20 and 25.
            for (int i = 0; i < HighScores.Length; i++)
            {
                if (HighScores[i] == null)
                {
                    HighScores[i] = new HighScore() { Dimension = 15 + (i * 5), Level = 3, Score = 50 + (50 * i) };
                }
            }
        }

        /// <summary>
        /// Replaces a slot only when the board size matches and the new score is strictly higher.
        /// The file is rewritten even when nothing changed.
        /// </summary>
        public void SaveHighScore(HighScore highScore)
        {
            for (int i = 0; i < this.HighScores.Length; i++)
            {
                if ((this.HighScores[i].Dimension == highScore.Dimension) &&
                    (this.HighScores[i].Score < highScore.Score))
                {
                    this.HighScores[i] = highScore;
                }
            }

            this.SaveHighScores();
        }
    }
}
