/*
 * Property bags that describe how a spreadsheet cell should look. CellProperties holds alignment,
 * wrapping, rotation, indent, number format, fill color, borders and a FontExcel for text styling.
 * Its flag properties use BoolWithUnchange instead of bool, and most numeric and color values are
 * nullable. The static helpers convert between BoolWithUnchange and bool.
 */
using System.Drawing;
using static Evvivio.Activities.Config.DocumentHandling.Excel.XLEnums;
using Evvivio.Activities.Config.DocumentHandling.Excel;
using ExcelCellProperties.Borders;

namespace ExcelCellProperties
{
    public class CellProperties
    {
        #region Properties
        public BoolWithUnchange ShrinkToFit { get; set; }

        public BoolWithUnchange IsLocked { get; set; }

        public HorizontalAlignment HorizontalAlignment { get; set; }

        public BoolWithUnchange WrapText { get; set; }

        public VerticalAlignment VerticalAlignment { get; set; }

        /// <summary>
        /// Nullable so a rotation can be left unset; no range is checked here.
        /// </summary>
        public short? Rotation { get; set; }

        public short? Indention { get; set; }

        /// <summary>
        /// The number format is held twice, as free text here and as the NumberFormat enum below;
        /// the full constructor sets each from its own argument and nothing here keeps them
        /// consistent.
        /// </summary>
        public string NumberFormat { get; set; }
        
        public NumberFormat NumberFormatEnum { get; set; }

        /// <summary>
        /// Starts as an empty CellBorders so the parameterless path yields a non-null value; the
        /// full constructor replaces it with its argument, which may be null.
        /// </summary>
        public CellBorders CellBorders { get; set; } = new CellBorders();

        /// <summary>
        /// Unlike CellBorders, this starts as null when the parameterless constructor is used.
        /// </summary>
        public FontExcel FontExcel { get; set; }
        
        public Color? ForegroundColor { get; set; }
        #endregion

        public CellProperties() {}

        #region Public Methods
        public CellProperties(
            BoolWithUnchange shrinkToFit, 
            BoolWithUnchange isLocked, 
            HorizontalAlignment alignment,
            BoolWithUnchange wrapText, 
            VerticalAlignment verticalAlignment, 
            short? rotation, 
            short? indention,
            string numberFormat, 
            NumberFormat numberFormatEnum,
            FontExcel fontExcel, 
            Color? foregroundColor, CellBorders cellBorders)
        {
            ShrinkToFit = shrinkToFit;
            IsLocked = isLocked;
            HorizontalAlignment = alignment;
            WrapText = wrapText;
            VerticalAlignment = verticalAlignment;
            Rotation = rotation;
            Indention = indention;
            NumberFormat = numberFormat;
            NumberFormatEnum = numberFormatEnum;
            FontExcel = fontExcel;
            ForegroundColor = foregroundColor;
            CellBorders = cellBorders;
        }

        /// <summary>
        /// Only BoolWithUnchange.True maps to true; False and every other value of the enum map to
        /// false, so that distinction is lost on the way to bool.
        /// </summary>
        public static bool ConvertToBool(BoolWithUnchange boolWithUnchange)
        {
            return boolWithUnchange switch
            {
                BoolWithUnchange.True => true,
                _ => false
            };
        }

        /// <summary>
        /// Produces only True or False, never any other value of the enum.
        /// </summary>
        public static BoolWithUnchange ConvertFromBool(bool boolean)
        {
            return boolean ? BoolWithUnchange.True : BoolWithUnchange.False;
        }
        #endregion
    }

    public class FontExcel
    {
        #region Properties
        /// <summary>
        /// Nullable, so a font size may be absent.
        /// </summary>
        public double? FontHeight { get; set; }
        
        public string FontName { get; set; }
        
        public BoolWithUnchange IsBold { get; set; }
        
        public BoolWithUnchange IsItalic { get; set; }
        
        public BoolWithUnchange IsStrikeout { get; set; }
        
        public FontUnderlineType Underline { get; set; }
        
        public Color? TextColor { get; set; }
        #endregion

        public FontExcel() { }

        public FontExcel(double? fontHeight, string fontName, BoolWithUnchange isBold, BoolWithUnchange isItalic, BoolWithUnchange isStrikeout, FontUnderlineType underline, Color? textColor)
        {
            FontHeight = fontHeight;
            FontName = fontName;
            IsBold = isBold;
            IsItalic = isItalic;
            IsStrikeout = isStrikeout;
            Underline = underline;
            TextColor = textColor;
        }
    }
}
