/*
 * Reads a board size and a first queen's square from the console. It marks that queen and every
 * square it attacks, then asks how many queens there should be in total and searches for a layout
 * where no two attack each other. The board is a char grid where '-' is free, '*' is attacked and
 * 'Q' is a queen; QueenLines writes these marks and both recursive searches read them. The search
 * first fills rows from the top, and if that fails it fills columns from the left, with both
 * sharing the static queen counters.
 */
using System;

namespace QueensOnBoard
{
    class Program
    {
        /// <summary>
        /// Counts the queens on the board, starting at 1 for the user's queen; each search stops as
        /// soon as it equals _queensToPlace.
        /// </summary>
        private static int _queensCount;
        private static int _queensToPlace;
        /// <summary>
        /// These hold the board dimensions until ParseNumAndChars overwrites them with the first
        /// queen's row and column indices, which Main then passes to QueenLines.
        /// </summary>
        private static int _rows;
        private static int _cols;


        public static void Main(string[] args)
        {
            Console.WriteLine("<-------Расстановка ферзей на доске------->\n");
            ParseNumbForBoardSize(
                "        Введите Длину и Ширину доски\n" +
                "(числа до 26 через пробел/запятую/тире/точку/двоеточие):");

            var board = new char[_rows, _cols];
            FillCharArray(board);

            Console.WriteLine($"\nВаша доска {_rows} на {_cols}:");
            DrawBoard(board);
            ParseNumAndChars("Поставьте первого ферзя\n" +
                             "(введите букву и номер клетки в любой последовательности):");
            QueenLines(board, _rows, _cols);
            DrawBoard(board);


            // No two queens can share a row or a column, so at most as many queens as the shorter
            // side fit on the board.
            int queensLimit = board.GetLength(1) < board.GetLength(0) ? board.GetLength(1) : board.GetLength(0);
            _queensToPlace = GetNum(1, queensLimit,
                "Сколько ферзей желаете расставить?\n" +
                $"(не больше, чем меньшая сторона доски- {queensLimit}): ");
            _queensCount = 1;

            // A failed horizontal search restores every trial placement, so the board holds only
            // the first queen again before the vertical search starts.
            RecursionHorizontal(board, 0, 0);
            if (_queensCount != _queensToPlace)
            {
                _queensCount = 1;
                RecursionVertical(board, 0, 0);
            }

            if (_queensCount == _queensToPlace)
            {
                Console.WriteLine("Ваше решение:\n");
                DrawBoard(board);
            }
            else
            {
                Console.WriteLine("Нет решений!");
            }

            Console.ReadKey();
        }

        /// <summary>
        /// Asks again until the input is an integer in the inclusive range min to max.
        /// </summary>
        private static int GetNum(int min, int max, string message)
        {
            int number;
            do
            {
                Console.WriteLine(message);
            } while (!int.TryParse(Console.ReadLine(), out number) || number < min || number > max);

            return number;
        }

        private static void ParseNumbForBoardSize(string message)
        {
            int rows;
            int cols;
            string[] inputs;

            do
            {
                Console.WriteLine(message);
                inputs = Console.ReadLine()
                    .Split(new[] {' ', ',', '-', ':', '/', '.'}, StringSplitOptions.RemoveEmptyEntries);
            } while (inputs.Length < 2 || !int.TryParse(inputs[0], out rows) || !int.TryParse(inputs[1], out cols));

            // Values above 26 are clamped because columns are labelled with the letters A to Z.
            if (rows > 26)
            {
                _rows = 26;
            }
            else
            {
                _rows = rows;
            }

            if (cols > 26)
            {
                _cols = 26;
            }
            else
            {
                _cols = cols;
            }
        }

        private static void ParseNumAndChars(string message)
        {
            string[] inputs;
            int number;

            do
            {
                Console.WriteLine(message);
                // PlaceSeparator lets input such as "c5" or "5c" split into two tokens.
                inputs = PlaceSeparator(Console.ReadLine())
                    .Split(new[] {' ', ',', '-', ':', '/', '.'}, StringSplitOptions.RemoveEmptyEntries);

                try
                {
                    // If the number came first, the swap puts the letter in inputs[0] and the
                    // number in inputs[1]. With fewer than two tokens the indexing throws, the
                    // empty catch swallows it, and the loop condition asks again.
                    if (int.TryParse(inputs[0], out var _))
                    {
                        (inputs[0], inputs[1]) = (inputs[1], inputs[0]);
                    }
                }
                catch
                {
                }
            } while (inputs.Length < 2 || !int.TryParse(inputs[1], out number) || number <= 0
                     || number > _rows || !char.TryParse(inputs[0], out _)
                     || Convert.ToChar(inputs[0].ToUpper()) - 65 >= _cols
                     || !char.IsLetter(Convert.ToChar(inputs[0])));

            // Rows are displayed from _rows at the top down to 1, so subtracting gives the array
            // index. For example, on an 8x8 board "c5" gives row 8-5=3 and column 'C'-65=2.
            _rows -= number;
            _cols = Convert.ToChar(inputs[0].ToUpper()) - 65;
        }

        /// <summary>
        /// Inserts a comma only at the first boundary between a letter and a digit, so "12b"
        /// becomes "12,b"; input with no such boundary is returned unchanged.
        /// </summary>
        private static string PlaceSeparator(string input)
        {
            for (int i = 1; i < input.Length; i++)
            {
                if (char.IsLetter(input[i - 1]) && char.IsDigit(input[i]))
                    return input.Insert(i, ",");

                if (char.IsDigit(input[i - 1]) && char.IsLetter(input[i]))
                    return input.Insert(i, ",");
            }

            return input;
        }

        private static void FillCharArray(char[,] array, char filler = '-')
        {
            for (int i = 0; i < array.GetLength(0); i++)
            {
                for (int j = 0; j < array.GetLength(1); j++)
                {
                    array[i, j] = filler;
                }
            }
        }

        private static void DrawBoard(char[,] array)
        {
            // The row label counts down from the row count, so array row 0 is printed with the
            // highest number, matching the numbering ParseNumAndChars converts from.
            int row = array.GetLength(0);

            Console.Write("{0, 2}", "#"); // Вывод букв и символов

            for (int h = 65; h - 65 < array.GetLength(1); h++)
            {
                Console.Write("{0, 3}", (char) h);
            }

            Console.Write("{0, 3}", "#");
            Console.WriteLine();

            for (int i = 0; i < array.GetLength(0);) // Вывод по строчкам в обратном порядке
            {
                Console.Write("{0, 2}", row);

                for (int j = 0; j < array.GetLength(1); j++) // Вывод самого массива
                {
                    Console.Write("{0, 3}", array[i, j]);
                }

                Console.Write("{0, 3}", row); // Вывод чисел
                Console.WriteLine();
                i++;
                row--;
            }

            Console.Write("{0, 2}", "#");

            for (int h = 65; h - 65 < array.GetLength(1); h++)
            {
                Console.Write("{0, 3}", (char) h);
            }

            Console.Write("{0, 3}", "#");
            Console.WriteLine("\n");
        }

        /// <summary>
        /// Places the queen, then overwrites its row, its column and all four diagonals with filler
        /// up to the board edges. The searches only place on '-' cells, which no queen attacks, so
        /// an existing 'Q' never lies on these lines.
        /// </summary>
        private static void QueenLines(char[,] array, int row, int col, char queenSign = 'Q',
            char filler = '*')
        {
            array[row, col] = queenSign;

            for (int i = row + 1; i < array.GetLength(0); i++)
            {
                array[i, col] = filler;
            }

            for (int i = row - 1; i >= 0; i--)
            {
                array[i, col] = filler;
            }

            for (int j = col - 1; j >= 0; j--)
            {
                array[row, j] = filler;
            }

            for (int j = col + 1; j < array.GetLength(1); j++)
            {
                array[row, j] = filler;
            }

            for (int j = col + 1, i = row + 1; j < array.GetLength(1) && i < array.GetLength(0); j++, i++)
            {
                array[i, j] = filler;
            }

            for (int j = col - 1, i = row + 1; j >= 0 && i < array.GetLength(0); j--, i++)
            {
                array[i, j] = filler;
            }

            for (int j = col + 1, i = row - 1; j < array.GetLength(1) && i >= 0; j++, i--)
            {
                array[i, j] = filler;
            }

            for (int j = col - 1, i = row - 1; j >= 0 && i >= 0; j--, i--)
            {
                array[i, j] = filler;
            }
        }

        /// <summary>
        /// Backtracks row by row. A '*' cell moves on to the next column, and a 'Q' means the row
        /// already has its queen, so the search goes to the next row. On a free cell it snapshots
        /// the board, places a queen and recurses into the next row. If the target is not yet
        /// reached, it decrements the count, restores the snapshot and tries the next column.
        /// Running off the end of a row returns, so each row in turn must take a queen until the
        /// target is met. On success the board keeps the solution.
        /// </summary>
        private static void RecursionHorizontal(char[,] array, int row, int col)
        {
            var tempArray = new char[array.GetLength(0), array.GetLength(1)];

            if (_queensCount == _queensToPlace || col > array.GetLength(1) - 1 || row > array.GetLength(0) - 1)
            {
                return;
            }

            if (array[row, col] == '*')
            {
                RecursionHorizontal(array, row, col + 1);
            }
            else if (array[row, col] == 'Q')
            {
                RecursionHorizontal(array, row + 1, 0);
            }
            else
            {
                // Array.Copy treats the 2D array as one row-major sequence, so this copies every
                // cell into the snapshot.
                Array.Copy(array, tempArray, array.Length);
                QueenLines(array, row, col);
                _queensCount++;
                RecursionHorizontal(array, row + 1, 0);

                if (_queensCount != _queensToPlace)
                {
                    _queensCount--;
                    Array.Copy(tempArray, array, tempArray.Length);
                    RecursionHorizontal(array, row, col + 1);
                }
            }
        }

        /// <summary>
        /// Works like RecursionHorizontal with rows and columns swapped: it walks down each column
        /// and places one queen per column, moving from left to right.
        /// </summary>
        private static void RecursionVertical(char[,] array, int row, int col)
        {
            var tempArray = new char[array.GetLength(0), array.GetLength(1)];

            if (_queensCount == _queensToPlace || col > array.GetLength(1) - 1 || row > array.GetLength(0) - 1)
            {
                return;
            }

            if (array[row, col] == '*')
            {
                RecursionVertical(array, row + 1, col);
            }
            else if (array[row, col] == 'Q')
            {
                RecursionVertical(array, 0, col + 1);
            }
            else
            {
                Array.Copy(array, tempArray, array.Length);
                QueenLines(array, row, col);
                _queensCount++;
                RecursionVertical(array, 0, col + 1);

                if (_queensCount != _queensToPlace)
                {
                    _queensCount--;
                    Array.Copy(tempArray, array, tempArray.Length);
                    RecursionVertical(array, row + 1, col);
                }
            }
        }
    }
}
