/*
 * Holds a word-search puzzle as a ScriptableObject and parses it from the data text in Rebuild.
 * The text starts with a "cols,rows" header, then has one line per grid row, where '.' or a short
 * line leaves a cell blank. After one skipped line come "word,tip" lines, each of which becomes a
 * question.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Globalization;
using System.IO;

namespace MinigameWordsoup
{
    [Serializable]
    public class WordsoupQuestionData
    {
        public string Tip;

        public string Word;
    }

    public class WordsoupQuizData : ScriptableObject
    {
        public int cols;
        public int rows;

        [HideInInspector] public string data = string.Empty;

        public List<WordsoupQuestionData> questions = new List<WordsoupQuestionData>();

        /// <summary>
        /// Row-major cell letters, cols * rows long. The board fills empty or null entries at
        /// random.
        /// </summary>
        [HideInInspector] public string[] tiles;

        public void Rebuild()
        {
            try
            {
                var reader = new StringReader(data);

                var headerLine = reader.ReadLine();

                if (headerLine == null)
                    return;

                var header = headerLine.Split(',');

                cols = int.Parse(header[0]);
                rows = int.Parse(header[1]);
                questions.Clear();
                tiles = new string[cols * rows];

                for (var y = 0; y < rows; y++)
                {
                    var row = reader.ReadLine();

                    // A missing row ends grid reading early, leaving the later cells null.
                    if (row == null)
                        break;

                    for (var x = 0; x < cols; x++)
                    {
                        var index = x + (y * cols);
                        tiles[index] = x >= row.Length || row[x] == '.' ? string.Empty : row[x].ToString(CultureInfo.InvariantCulture);
                    }
                }

                // Ignora a linha vazia.
                reader.ReadLine();

                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    var question = new WordsoupQuestionData();
                    var col = line.Split(',');
                    // Lines without a comma are skipped, and text after a second comma is dropped.
                    if (col.Length < 2)
                        continue;

                    question.Word = col[0].Trim();
                    question.Tip = col[1].Trim();
                    questions.Add(question);
                }

            }
            catch
            {
                // Any parse failure clears the questions, but cols, rows and tiles keep whatever
                // was set before the error.
                questions.Clear();
            }
        }
    }
}
