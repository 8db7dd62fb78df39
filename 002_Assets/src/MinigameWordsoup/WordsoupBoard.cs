/*
 * Builds and queries the word-search letter grid as a GUI container. Create makes a GameObject and
 * initialises it from quiz data, laying out cols by rows tiles in row-major order inside a padded,
 * aspect-fitted rectangle and filling blank cells with random characters. GetTile maps a column
 * and row to that list and returns null outside the grid. GetWord walks the tiles from a start
 * tile to an end tile along a row, column or diagonal and joins their text.
 */
namespace MinigameWordsoup
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Text;

    using UnityEngine;

    public class WordsoupBoard : GuiContainer
    {
        /// <summary>
        /// Padded board rectangle, set once during initialisation. Every tile is cut from it.
        /// </summary>
        private Rect bounds;

        private int cols;

        private int rows;

        private readonly List<WordsoupTile> tiles = new List<WordsoupTile>();

        public Rect BoardBounds
        {
            get
            {
                return this.bounds;
            }
        }

        public static WordsoupBoard Create(Gui layer, SpriteSheet sheet, SpriteFont font, WordsoupQuizData quizData)
        {
            var go = new GameObject("CrosswordsBoard");
            var wordsoupBoard = go.AddComponent<WordsoupBoard>();
            wordsoupBoard.InitializeWordsoupBoard(layer, sheet, font, quizData);
            return wordsoupBoard;
        }
        
        /// <summary>
        /// Returns true for any input, including null or a question without a word.
        /// </summary>
        public bool CheckAnswer(WordsoupQuestionData question)
        {
            if (question == null || string.IsNullOrEmpty(question.Word))
                return true;

            return true;
        }

        public WordsoupTile GetTile(int col, int row)
        {
            if (col < 0)
                return null;

            if (row < 0)
                return null;

            if (col >= this.cols)
                return null;

            if (row >= this.rows)
                return null;

            // Row-major index; for example, with 10 columns, column 3 of row 2 is index 23.
            return this.tiles[col + (row * this.cols)];
        }

        /// <summary>
        /// Reads inclusively from start toward end, so dragging right to left yields the word
        /// reversed. Tiles that share no row, column or exact diagonal give an empty string. When
        /// start and end are the same tile, the column branch runs once and returns that tile's
        /// single letter.
        /// </summary>
        public string GetWord(WordsoupTile start, WordsoupTile end)
        {
            var word = new StringBuilder();
            if (start.Col == end.Col)
            {
                if (start.Row < end.Row)
                {
                    for (var i = start.Row; i <= end.Row; i++)
                    {
                        word.Append(this.GetTile(start.Col, i).MiddleText);
                    }
                }
                else
                {
                    for (var i = start.Row; i >= end.Row; i--)
                    {
                        word.Append(this.GetTile(start.Col, i).MiddleText);
                    }
                }
            }
            else if (start.Row == end.Row)
            {
                if (start.Col < end.Col)
                {
                    for (var i = start.Col; i <= end.Col; i++)
                    {
                        word.Append(this.GetTile(i, start.Row).MiddleText);
                    }
                }
                else
                {
                    for (var i = start.Col; i >= end.Col; i--)
                    {
                        word.Append(this.GetTile(i, start.Row).MiddleText);
                    }
                }
            }
            else if (Mathf.Abs(start.Col - end.Col) == Mathf.Abs(start.Row - end.Row))
            {
                if (start.Col < end.Col)
                {
                    if (start.Row < end.Row)
                    {
                        for (int i = start.Col, j = start.Row; i <= end.Col; i++, j++)
                        {
                            word.Append(this.GetTile(i, j).MiddleText);
                        }
                    }
                    else
                    {
                        // The column rises while the row falls. The loop stops on the column
                        // bound, which also lands on end.Row because the distances match.
                        for (int i = start.Col, j = start.Row; i <= end.Col; i++, j--)
                        {
                            word.Append(this.GetTile(i, j).MiddleText);
                        }
                    }
                }
                else
                {
                    if (start.Row < end.Row)
                    {
                        for (int i = start.Col, j = start.Row; i >= end.Col; i--, j++)
                        {
                            word.Append(this.GetTile(i, j).MiddleText);
                        }
                    }
                    else
                    {
                        for (int i = start.Col, j = start.Row; i >= end.Col; i--, j--)
                        {
                            word.Append(this.GetTile(i, j).MiddleText);
                        }
                    }
                }
            }

            return word.ToString();
        }

        private void InitializeWordsoupBoard(Gui layer, SpriteSheet sheet, SpriteFont font, WordsoupQuizData quizData)
        {
            this.InitializeGuiObject(layer, true);
            this.cols = quizData.cols;
            this.rows = quizData.rows;
            // The area from 0.028 to 1 of the layer height is fitted to the cols:rows aspect at
            // the left and then padded by 80.
            this.bounds = BoundsHelper.Padding(BoundsHelper.Fit(layer.RelativeToAbsolute(Rect.MinMaxRect(0f, 0.028f, 1f, 1f)), new Vector2(this.cols, this.rows), FitType.FitHeightLeft, 1), 80f);

            for (var row = 0; row < rows; row++)
            {
                for (var col = 0; col < cols; col++)
                {
                    var index = col + (row * cols);
                    var tile = WordsoupTile.Create(layer, sheet, font);
                    this.Add(tile);
                    tile.Col = col;
                    tile.Row = row;
                    // Each tile takes its own cell of the board, padded by 2 so that neighbouring
                    // tiles keep a gap.
                    tile.Bounds = BoundsHelper.Padding(BoundsHelper.Cell(this.BoardBounds, this.cols, this.rows, col, row), 2);
                    tile.Z = 0.25f;
                    // Random.Range excludes its int upper bound, so a blank cell gets a character
                    // with a code from 65 to 90.
                    tile.MiddleText = string.IsNullOrEmpty(quizData.tiles[index]) ? ((char)UnityEngine.Random.Range(65, 91)).ToString(CultureInfo.InvariantCulture) : quizData.tiles[index];

                    this.tiles.Add(tile);
                }
            }
        }
    }
}
