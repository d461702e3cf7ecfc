/*
 * Shows the values of one DataTable column as preview text. SampleValues joins up to the first
 * five cells with commas and is rebuilt on every read. ToolTipText lists the cells one per line,
 * is built on first read and then cached. EditCommand and DeleteCommand run empty actions, so
 * anything they trigger has to subscribe to them.
 */
using System.Data;
using System.Reactive;
using BR.XPath;
using EVVIVIO.Recorder.Mvvm.Localization;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;

namespace EVVIVIO.Recorder.Mvvm.ViewModels.Scraper;

public class ColumnSettingsViewModel : ReactiveObject
{
    /// <summary>
    /// Five rows go into the inline sample and into the head of a long tooltip; a tooltip lists
    /// every row only when the table has ten or fewer.
    /// </summary>
    private const int DefaultRowCount = 5;
    private const int MaxCountRowToShow = 10;

    private string? _toolTipText;

    public ColumnSettingsViewModel(DataColumn column, XPathSettings settings)
    {
        DataColumn = column;
        XPathSettings = settings;

        EditCommand = ReactiveCommand.Create(() => { });
        DeleteCommand = ReactiveCommand.Create(() => { });
    }

    public DataColumn DataColumn { get; }

    public XPathSettings XPathSettings { get; }

    public string SampleValues => GetStringFromTable();

    /// <summary>
    /// Cached on first read, so rows added to the table later are not reflected here.
    /// </summary>
    public string ToolTipText => _toolTipText ??= GetToolTip();

    [Reactive] public bool CanChangeName { get; set; }

    public ReactiveCommand<Unit, Unit> EditCommand { get; set; }

    public ReactiveCommand<Unit, Unit> DeleteCommand { get; set; }

    private string GetStringFromTable()
    {
        return GetStringFromTable(", ", DefaultRowCount);
    }

    private string GetToolTip()
    {
        var table = DataColumn.Table;
        // With 12 rows this skips to the else branch, which lists 5 values and then formats the
        // resource with 7 and 12; with 10 rows all 10 values are listed.
        if (table.Rows.Count <= MaxCountRowToShow)
            return GetStringFromTable(Environment.NewLine, MaxCountRowToShow);

        return GetStringFromTable(Environment.NewLine, DefaultRowCount) + Environment.NewLine +
               string.Format(Resources.ScrapingResult_PreviewValue_ToolTip, table.Rows.Count - DefaultRowCount,
                   table.Rows.Count);
    }

    private string GetStringFromTable(string separator, int count)
    {
        var table = DataColumn.Table;
        // Math.Min caps Take at the row count, and DBNull cells render as empty text.
        return string.Join(separator,
            table.Rows.Cast<DataRow>().Take(Math.Min(count, table.Rows.Count)).Select(row => row[DataColumn]?.ToString()));
    }
}
