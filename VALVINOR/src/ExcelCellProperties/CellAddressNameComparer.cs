/*
 * Orders cell address strings such as "B12" by their letter part first, with shorter letter runs
 * before longer ones and then alphabetically, and by the numeric part when the letters are equal.
 */
using System.Text.RegularExpressions;
using System;
using System.Collections.Generic;

namespace ExcelCellProperties
{
    public class CellAddressNameComparer : IComparer<string>
    {
        #region Fields, Constants and Enums
        private static Regex _text = new Regex(@"\D+", RegexOptions.Compiled);
        private static Regex _number = new Regex(@"\d+", RegexOptions.Compiled);
        #endregion

        #region Public Methods
        public int Compare(string x, string y)
        {
            string tx = _text.Match(x).Value;
            string ty = _text.Match(y).Value;

            if (tx == ty)
            {
                // Example: "A2" against "A10" compares 2 with 10, so A2 sorts first, not the
                // string order that puts "A10" first.
                int nx = Convert.ToInt32(_number.Match(x).Value);
                int ny = Convert.ToInt32(_number.Match(y).Value);

                return nx.CompareTo(ny);
            }
            // Length is compared first so that "Z5" sorts before "AA1", following column order.
            if (tx.Length != ty.Length)
                return tx.Length.CompareTo(ty.Length);

            return tx.CompareTo(ty);
        }
        #endregion
    }
}
