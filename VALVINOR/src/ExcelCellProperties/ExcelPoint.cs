/*
 * Parses and formats spreadsheet cell addresses and rectangular ranges. ExcelPoint turns text like
 * "AB12" into column and row numbers, and turns them back into text through ToString. ExcelRange
 * holds two points built from "start:end" text. When part of an address is missing, a start point
 * falls back to 1 and an end point to Int32.MaxValue, so "A:C" or "*" describe open-ended ranges
 * that Intersect can clip against concrete ones.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;

namespace ExcelCellProperties
{
    public partial class ExcelPoint
    {
        #region Constants
        /// <summary>
        /// Amount of letters in English alphabet.
        /// </summary>
        private const int EnglishAlphabetLettersCount = 26;

        /// <summary>
        /// Excel header columns, goes like: A,B,C,D,E... English ASCII code for 'A' latter is 65, for B is 66, so we're offsetting ascii code by 64.
        /// </summary>
        private const int EnglishAlphabetAsciiOffset = 64;
        #endregion

        #region Public Properties

        public int Row { get; }

        public int Column { get; }

        #endregion

        #region Public Methods

        /// <summary>
        /// Letters and digits are gathered wherever they appear, so "A1B2" reads as column "AB" and
        /// row 12; spaces and symbols are dropped.
        /// </summary>
        public ExcelPoint(string pointString, bool isStartPointInRange)
        {
            if (pointString == null)
                throw new ArgumentNullException(nameof(pointString));

            var defaultValue = isStartPointInRange ? 1 : Int32.MaxValue;

            // char.IsLetter also accepts non-Latin letters, which the regex check below rejects;
            // upper-casing keeps the index arithmetic on 'A' to 'Z'.
            var lettersString = new string(pointString.Where(char.IsLetter).ToArray()).ToUpper();
            var isEnglishLetters = GetEnglishLettersRegex().IsMatch(lettersString);

            if (!string.IsNullOrEmpty(lettersString) && !isEnglishLetters)
                throw new ArgumentOutOfRangeException(nameof(pointString), pointString, "Only English letters are allowed");

            if (!string.IsNullOrWhiteSpace(lettersString))
                Column = GetExcelColumnIndex(lettersString);
            else
                Column = defaultValue;

            var numbersString = new string(pointString.Where(char.IsDigit).ToArray());

            // A parsed 0 is kept as the row here; only the (column, row) constructor requires
            // values of at least 1.
            if (!string.IsNullOrWhiteSpace(numbersString))
                Row = int.Parse(numbersString);
            else
                Row = defaultValue;
        }

        /// <summary>
        /// Both values are 1-based; zero or negative input throws, with the row checked before the
        /// column.
        /// </summary>
        public ExcelPoint(int column, int row)
        {
            if (row < 1)
                throw new ArgumentOutOfRangeException(nameof(row), row, "Must be greater than zero");

            if (column < 1)
                throw new ArgumentOutOfRangeException(nameof(column), column, "Must be greater than zero");

            Row = row;
            Column = column;
        }

        /// <summary>
        /// Bijective base-26 conversion. For 28, the remainder 1 gives 'B', then (28-1)/26 = 1
        /// gives remainder 0 and 'A', producing "AB".
        /// </summary>
        private static string GetExcelColumnName(int columnNumber)
        {
            string columnName = string.Empty;

            while (columnNumber > 0)
            {
                int remainder = (columnNumber - 1) % EnglishAlphabetLettersCount;
                char character = Convert.ToChar(EnglishAlphabetAsciiOffset + 1 + remainder);

                columnName = $"{character}{columnName}";

                // Subtracting the remainder before dividing drops the letter just emitted; for 26
                // this gives (26-25)/26 = 0, so the result is "Z" rather than "AZ".
                columnNumber = (columnNumber - remainder) / EnglishAlphabetLettersCount;
            }

            return columnName;
        }

        /// <summary>
        /// Reads the letters as base-26 digits with A=1 through Z=26 and no zero digit, e.g. "AB" =
        /// 1*26 + 2 = 28.
        /// </summary>
        private static int GetExcelColumnIndex(string colAdress)
        {
            var charLetters = new int[colAdress.Length];

            for (var index = 0; index < colAdress.Length; index++)
            {
                // Depends on the caller having upper-cased and validated the string; a lower-case
                // 'a' would give 33 instead of 1.
                charLetters[index] = Convert.ToInt32(colAdress[index]) - EnglishAlphabetAsciiOffset;
            }

            var multiplier = 1;
            var result = 0;

            for (var index = charLetters.Length - 1; index >= 0; index--)
            {
                result += charLetters[index] * multiplier;
                multiplier *= EnglishAlphabetLettersCount;
            }

            return result;
        }

        public override string ToString()
        {
            return $"{GetExcelColumnName(Column)}{Row}";
        }

        [GeneratedRegex("^[a-z]+$", RegexOptions.IgnoreCase)]
        private static partial Regex GetEnglishLettersRegex();
        #endregion
    }
    /// <summary>
    /// Start and end are neither reordered nor compared, so a range may hold an end that comes
    /// before its start.
    /// </summary>
    public class ExcelRange
    {
        #region Public Properties
        public ExcelPoint StartExcelPoint { get; }

        public ExcelPoint EndExcelPoint { get; }
        #endregion

        #region Public Methods
        public ExcelRange(string rangeString)
        {
            if (rangeString == null)
                throw new ArgumentNullException(nameof(rangeString));

            if (string.IsNullOrWhiteSpace(rangeString) || rangeString.Trim() == "*")
            {
                StartExcelPoint = new ExcelPoint("", isStartPointInRange: true);
                EndExcelPoint = new ExcelPoint("", isStartPointInRange: false);
                return;
            }

            // Exactly one colon is accepted; a single address without a colon, such as "A1", falls
            // through to the final throw.
            if (rangeString.Contains(':'))
            {
                var rangeParts = rangeString.Split(':');

                if (rangeParts.Length != 2)
                    throw new ArgumentException(nameof(rangeString));

                StartExcelPoint = new ExcelPoint(rangeParts[0], isStartPointInRange: true);
                EndExcelPoint = new ExcelPoint(rangeParts[1], isStartPointInRange: false);
                return;
            }

            throw new ArgumentNullException(nameof(rangeString));
        }

        public ExcelRange(ExcelPoint startExcelPoint, ExcelPoint endExcelPoint)
        {
            StartExcelPoint = startExcelPoint ?? throw new ArgumentNullException(nameof(startExcelPoint));
            EndExcelPoint = endExcelPoint ?? throw new ArgumentNullException(nameof(endExcelPoint));
        }

        /// <summary>
        /// Takes the larger start and the smaller end on each axis. For example, A1:C10 with B5:*
        /// gives B5:C10. Disjoint ranges yield a range whose end precedes its start, not an error.
        /// </summary>
        public ExcelRange Intersect(ExcelRange anotherRange)
        {
            if (anotherRange == null)
                throw new ArgumentNullException(nameof(anotherRange));

            var startCellColumn = Math.Max(StartExcelPoint.Column, anotherRange.StartExcelPoint.Column);
            var startCellRow = Math.Max(StartExcelPoint.Row, anotherRange.StartExcelPoint.Row);

            var endCellColumn = Math.Min(EndExcelPoint.Column, anotherRange.EndExcelPoint.Column);
            var endCellRow = Math.Min(EndExcelPoint.Row, anotherRange.EndExcelPoint.Row);

            var startCell = new ExcelPoint(startCellColumn, startCellRow);
            var endCell = new ExcelPoint(endCellColumn, endCellRow);

            return new ExcelRange(startCell, endCell);
        }

        /// <summary>
        /// Keeps only the first row: the start stays unchanged and the end moves to the start row,
        /// e.g. B3:F20 gives B3:F3.
        /// </summary>
        public ExcelRange GetHeaderRange()
        {
            var headerEnd = new ExcelPoint(EndExcelPoint.Column, StartExcelPoint.Row);

            return new ExcelRange(StartExcelPoint, headerEnd);
        }

        public override string ToString()
        {
            return $"{StartExcelPoint}:{EndExcelPoint}";
        }
        #endregion
    }
}
