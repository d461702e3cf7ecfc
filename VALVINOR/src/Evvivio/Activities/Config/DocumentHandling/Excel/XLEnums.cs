/*
 * Choices for cell formatting settings. Each enum lists Unchange first, so Unchange has value 0
 * and is what default(T) and an unset field give.
 */
namespace Evvivio.Activities.Config.DocumentHandling.Excel
{
    /// <summary>
    /// Enumerations of Excel cell formatting. Each has an Unchange member (the first, the default)
    /// that leaves the cell's current setting as it is.
    /// </summary>
    public static class XLEnums
    {
        /// <summary>
        /// A three-state flag: True or False gives the setting, while Unchange keeps the cell's
        /// own.
        /// </summary>
        public enum BoolWithUnchange
        {
            Unchange,
            True,
            False
        }

        public enum HorizontalAlignment
        {
            Unchange,
            General,
            Left,
            Center,
            Right,
            Fill,
            Justify
        }

        public enum VerticalAlignment
        {
            Unchange,
            Top,
            Center,
            Bottom,
            Justify
        }

        /// <summary>
        /// Members are numbered from 0 in declaration order, so inserting a member shifts every
        /// later value that was stored as a number.
        /// </summary>
        public enum NumberFormat
        {
            Unchange,
            General,
            Number,
            Currency,
            Date,
            Time,
            Percentage,
            Text
        }

        public enum FontUnderlineType
        {
            Unchange,
            None,
            Single,
            Double
        }

        public enum BorderWeight
        {
            Unchange,
            Hairline,
            Thin,
            Medium,
            Thick
        }

        public enum BorderStyle
        {
            Unchange,
            None,
            Continuous,
            Dash,
            Dot,
            Double
        }
    }
}
