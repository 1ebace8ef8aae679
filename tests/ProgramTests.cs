/*
 * xUnit tests that drive Program.Main by feeding scripted console lines and parsing the text it
 * prints. Run swaps the console's input and output for string buffers, and BoardAfter and Cell
 * turn the last printed board after a prompt into a grid of tokens. Tests check how often a prompt
 * repeats, the board layout, the queen's attack marks and that the queens placed cannot attack
 * each other.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;

namespace QueensOnBoard.Tests
{
    public class ProgramTests
    {
        private static string Run(string input)
        {
            var output = new StringWriter();
            // Console.SetIn and SetOut replace the streams for the whole process, so every later
            // read and write by Main goes through these buffers.
            Console.SetIn(new StringReader(input));
            Console.SetOut(output);
            try
            {
                Program.Main(new string[0]);
            }
            catch (InvalidOperationException)
            {
                // Console.ReadKey() at the end cannot read a redirected input.
            }

            return output.ToString();
        }

        private static int Count(string text, string part)
        {
            // Splitting on the phrase gives one more piece than it has occurrences, so "aXbXc"
            // split on "X" gives 3 pieces and a count of 2.
            return text.Split(part).Length - 1;
        }

        // The first board drawn after the last marker: header, rows from the top, footer; split into cells.
        private static string[][] BoardAfter(string output, string marker)
        {
            var lines = output.Substring(output.LastIndexOf(marker)).Split('\n')
                .SkipWhile(l => !l.StartsWith(" #")).ToList();
            // The search starts at 1 to skip the header and find the footer; if there is none,
            // FindIndex returns -1 and Take(0) yields an empty board.
            var end = lines.FindIndex(1, l => l.StartsWith(" #"));
            // Dropping empty entries makes each row its label followed by one token per cell.
            return lines.Take(end + 1).Select(l => l.Split(' ', StringSplitOptions.RemoveEmptyEntries)).ToArray();
        }

        private static string Cell(string[][] board, string cell)
        {
            // For "E2", this finds the row labelled "2", then the index of "E" in the header,
            // where "#" sits at index 0 just as the row label does.
            var row = board.First(r => r[0] == cell.Substring(1));
            return row[Array.IndexOf(board[0], cell.Substring(0, 1))];
        }

        [Fact]
        public void BoardIsAskedAgainAndCappedAt26()
        {
            // "8x8" is rejected and the prompt repeats; "10,27" is accepted as 10 rows with the
            // width limited to 26.
            var output = Run("8x8\n10,27\na1\n1\n");

            Assert.Equal(2, Count(output, "Введите Длину и Ширину доски"));
            var board = BoardAfter(output, "Ваша доска 10 на 26:");
            var letters = Enumerable.Range('A', 26).Select(c => ((char) c).ToString());
            Assert.Equal(new[] {"#"}.Concat(letters).Append("#"), board[0]);
            Assert.Equal(Enumerable.Range(1, 10).Reverse().Select(n => n.ToString()),
                board.Skip(1).Take(10).Select(r => r[0]));
            Assert.All(board.Skip(1).Take(10), r => Assert.All(r.Skip(1).Take(26), c => Assert.Equal("-", c)));
        }

        [Fact]
        public void FirstQueenIsAskedAgainOffBoardAndMarksItsLines()
        {
            // "z1" is off the board and is asked again; "2e" is taken as E2.
            var output = Run("8 8\nz1\n2e\n1\n");

            Assert.Equal(2, Count(output, "Поставьте первого ферзя"));
            var board = BoardAfter(output, "Поставьте первого ферзя");
            Assert.Equal("Q", Cell(board, "E2"));
            // These cells cover E2's row, its column and both of its diagonals; A8 is on none of
            // them.
            foreach (var cell in new[] {"A2", "H2", "E8", "E1", "A6", "H5", "D1", "F1"})
            {
                Assert.Equal("*", Cell(board, cell));
            }

            Assert.Equal("-", Cell(board, "A8"));
        }

        [Fact]
        public void PlacesEightQueensRowByRow()
        {
            // The counts 0 and 9 are rejected, so the prompt appears three times before 8 is
            // accepted.
            var output = Run("8 8\ne2\n0\n9\n8\n");

            Assert.Equal(3, Count(output, "Сколько ферзей желаете расставить?"));
            var board = BoardAfter(output, "Ваше решение:");
            var queens = board.Skip(1).Take(8)
                .SelectMany((r, i) => r.Skip(1).Take(8).Select((c, j) => (c, i, j)))
                .Where(q => q.c == "Q").ToList();
            Assert.Equal("Q", Cell(board, "E2"));
            // Distinct rows, columns and both diagonal sums (i-j and i+j) mean no two queens
            // attack each other.
            Assert.Equal(8, queens.Select(q => q.i).Distinct().Count());
            Assert.Equal(8, queens.Select(q => q.j).Distinct().Count());
            Assert.Equal(8, queens.Select(q => q.i - q.j).Distinct().Count());
            Assert.Equal(8, queens.Select(q => q.i + q.j).Distinct().Count());
        }

        [Fact]
        public void FallsBackToColumnByColumn()
        {
            var output = Run("6 4\na1\n4\n");

            var board = BoardAfter(output, "Ваше решение:");
            Assert.Equal(4, board.Sum(r => r.Count(c => c == "Q")));
            foreach (var cell in new[] {"A1", "B6", "C4", "D2"})
            {
                Assert.Equal("Q", Cell(board, cell));
            }
        }

        [Fact]
        public void ReportsNoSolution()
        {
            // With a queen on A1, four queens cannot be placed on a 4 by 4 board.
            var output = Run("4 4\na1\n4\n");

            Assert.Contains("Нет решений!", output);
            Assert.DoesNotContain("Ваше решение:", output);
        }
    }
}
