/*
 * Checks Excel addressing: points parse letters as a column and digits as a row, and ranges parse
 * full, column-only, row-only and whole-sheet forms. Ranges are also checked to intersect and to
 * give their header row. The last tests cover how cell names sort and how three-state flags
 * convert to bool and back.
 */
using ExcelCellProperties;
using Xunit;
using static Evvivio.Activities.Config.DocumentHandling.Excel.XLEnums;

namespace Program.Tests.Engine;

public class ExcelTests
{
    /// <summary>
    /// Letters count in base 26 from A = 1, case ignored, so "ab" is 1 × 26 + 2 = 28. A missing
    /// part becomes 1 in a start point and int.MaxValue in an end point.
    /// </summary>
    [Theory]
    [InlineData("ab3", true, 28, 3)]
    [InlineData("C", true, 3, 1)]
    [InlineData("C", false, 3, int.MaxValue)]
    [InlineData("7", false, int.MaxValue, 7)]
    public void A_point_parses_letters_as_column_and_digits_as_row(string text, bool isStart, int column, int row)
    {
        var point = new ExcelPoint(text, isStart);

        Assert.Equal(column, point.Column);
        Assert.Equal(row, point.Row);
    }

    /// <summary>
    /// Blank text and "*" both mean the whole sheet, from 1,1 to int.MaxValue in both directions.
    /// </summary>
    [Theory]
    [InlineData("A1:C3", 1, 1, 3, 3)]
    [InlineData("A:C", 1, 1, 3, int.MaxValue)]
    [InlineData("2:5", 1, 2, int.MaxValue, 5)]
    [InlineData(" ", 1, 1, int.MaxValue, int.MaxValue)]
    [InlineData("*", 1, 1, int.MaxValue, int.MaxValue)]
    public void A_range_parses_every_form(string text, int startColumn, int startRow, int endColumn, int endRow)
    {
        var range = new ExcelRange(text);

        Assert.Equal((startColumn, startRow), (range.StartExcelPoint.Column, range.StartExcelPoint.Row));
        Assert.Equal((endColumn, endRow), (range.EndExcelPoint.Column, range.EndExcelPoint.Row));
    }

    [Theory]
    [InlineData("A1")]
    [InlineData("A1:B2:C3")]
    public void A_range_rejects_a_single_address_and_extra_colons(string text)
    {
        Assert.ThrowsAny<ArgumentException>(() => new ExcelRange(text));
    }

    [Fact]
    public void Points_reject_non_english_letters_and_zero_coordinates()
    {
        // A letter outside A to Z is out of range, and so is a column of 0.
        Assert.Throws<ArgumentOutOfRangeException>(() => new ExcelPoint("Ж1", true));
        Assert.Throws<ArgumentOutOfRangeException>(() => new ExcelPoint(0, 1));
    }

    [Fact]
    public void Ranges_intersect_and_give_their_header_row()
    {
        // The overlap of A1:C3 and B2:D4 runs from the larger start, B2, to the smaller end, C3.
        Assert.Equal("B2:C3", new ExcelRange("A1:C3").Intersect(new ExcelRange("B2:D4")).ToString());
        // The header range is the first row of the range across all its columns.
        Assert.Equal("B2:D2", new ExcelRange("B2:D9").GetHeaderRange().ToString());
    }

    [Fact]
    public void Cell_names_order_by_letters_length_then_number()
    {
        // Shorter letter parts sort first, then the letters in order, then the row as a number, so
        // A2 comes before A10.
        var names = new List<string> { "AA1", "A10", "Z1", "A2", "B1" };

        names.Sort(new CellAddressNameComparer());

        Assert.Equal(new[] { "A2", "A10", "B1", "Z1", "AA1" }, names);
    }

    /// <summary>
    /// Unchange converts to false, so the round trip gives False, not Unchange.
    /// </summary>
    [Theory]
    [InlineData(BoolWithUnchange.True, true, BoolWithUnchange.True)]
    [InlineData(BoolWithUnchange.Unchange, false, BoolWithUnchange.False)]
    public void Cell_properties_convert_three_state_flags(BoolWithUnchange flag, bool asBool, BoolWithUnchange back)
    {
        Assert.Equal(asBool, CellProperties.ConvertToBool(flag));
        Assert.Equal(back, CellProperties.ConvertFromBool(CellProperties.ConvertToBool(flag)));
    }
}
