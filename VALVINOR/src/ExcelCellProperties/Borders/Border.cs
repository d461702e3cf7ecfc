/*
 * Plain data holders for cell borders. A Border carries the weight, an optional color and the
 * style of one edge, and CellBorders groups four such edges for left, right, top and bottom.
 */
using System.Drawing;
using static Evvivio.Activities.Config.DocumentHandling.Excel.XLEnums;

namespace ExcelCellProperties.Borders
{
    public class Border
    {
        public BorderWeight BorderWeight { get; set; }

        /// <summary>
        /// Nullable, so a border may have no color at all; the parameterless constructor leaves it
        /// null.
        /// </summary>
        public Color? BorderColor { get; set; }

        public BorderStyle BorderStyle { get; set; }

        public Border(BorderWeight borderWeight, Color? borderColor, BorderStyle borderStyle)
        {
            BorderWeight = borderWeight;
            BorderColor = borderColor;
            BorderStyle = borderStyle;
        }

        public Border()
        {}
    }

    public class CellBorders
    {
        public Border LeftBorder { get; set; }

        public Border RightBorder { get; set; }

        public Border TopBorder { get; set; }

        public Border BottomBorder { get; set; }

        /// <summary>
        /// Leaves all four edges null; callers must set the ones they need.
        /// </summary>
        public CellBorders()
        {
        }

        public CellBorders(Border leftBorder, Border rightBorder, Border topBorder, Border bottomBorder)
        {
            LeftBorder = leftBorder;
            RightBorder = rightBorder;
            TopBorder = topBorder;
            BottomBorder = bottomBorder;
        }
    }
}
