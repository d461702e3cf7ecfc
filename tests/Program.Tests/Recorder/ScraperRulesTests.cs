/*
 * Checks the rules the scraper's jobs rest on, below the level of whole jobs. The first rule is
 * the order in which picker providers are created for a startup mode and the chosen provider. The
 * second is how XPathSettings.ReconfigureByXPath keeps only what a second element shares with the
 * first. The third is how a column's tooltip and sample values cut long lists. The provider test
 * wraps the session's factory in RecordingFactory to log each mode asked for; the other tests work
 * on the types directly.
 */
using System.Data;
using Avalonia.Headless.XUnit;
using Avalonia.Input;
using BR.XPath;
using EVVIVIO.Recorder.Desktop;
using EVVIVIO.Recorder.Mvvm.ViewModels.Scraper;
using EVVIVIO.Recorder.Picker;
using VALVINOR.Recorder;
using Xunit;

namespace Program.Tests.Recorder;

/// <summary>
/// The rules the scraper's jobs rest on.
/// </summary>
public class ScraperRulesTests
{
    /// <summary>
    /// Each row gives the startup mode, whether desktop is checked, and the first and last modes
    /// created. The chosen provider is created first and the other one after it; RecorderWeb keeps
    /// to the Recorder modes, while PickerDesktop and None both give the Picker modes.
    /// </summary>
    [AvaloniaTheory]
    [InlineData(RecorderOrPickerMode.RecorderWeb, false, RecorderOrPickerMode.RecorderWeb, RecorderOrPickerMode.RecorderDesktop)]
    [InlineData(RecorderOrPickerMode.RecorderWeb, true, RecorderOrPickerMode.RecorderDesktop, RecorderOrPickerMode.RecorderWeb)]
    [InlineData(RecorderOrPickerMode.PickerDesktop, false, RecorderOrPickerMode.PickerWeb, RecorderOrPickerMode.PickerDesktop)]
    [InlineData(RecorderOrPickerMode.None, true, RecorderOrPickerMode.PickerDesktop, RecorderOrPickerMode.PickerWeb)]
    public async Task ProviderOrder_FollowsTheStartupModeAndTheChosenProvider(
        RecorderOrPickerMode startupMode, bool desktop, RecorderOrPickerMode first, RecorderOrPickerMode last)
    {
        var created = new List<RecorderOrPickerMode>();
        using var session = new RecorderSession(startupMode, factory => new RecordingFactory(factory, created));
        session.Window.emptyView.desktopRadioButton.IsChecked = desktop;

        RecorderSession.Click(session.Window.emptyView.startScrapping);
        await RecorderSession.Until(() => session.Owned<SelectionWindow>() is not null);
        session.Press(Key.Escape);
        await RecorderSession.Until(() => session.Owned<SelectionWindow>() is null);

        // One start followed by Escape must create exactly two pickers, in this order.
        Assert.Equal([first, last], created);
    }

    /// <summary>
    /// With sameParents false, a parent step whose position differs loses its position; with true,
    /// the parents must match and the last step loses its position. In the first row only b's
    /// position differs, 2 against 1, so b drops position()=1 and c keeps position()=3.
    /// </summary>
    [Theory]
    [InlineData("/a/b[@id='x' and position()=2]/c[position()=3]", false, "/a/b[@id='x']/c[position()=3]")]
    [InlineData("/a/b[@id='x' and position()=1]/c[position()=4]", true, "/a/b[@id='x' and position()=1]/c")]
    [InlineData("/a/b[@id='x' and position()=2]/c[position()=3]", true, null)]
    [InlineData("/a/d[@id='x' and position()=1]/c[position()=3]", false, null)]
    [InlineData("/a/b[@id='x' and position()=1]", false, null)]
    public void ReconfigureByXPath_TurnsOffWhatTheSecondElementDoesNotShare(string second, bool sameParents, string? expected)
    {
        // The first element's path is /a/b[@id='x' and position()=1]/c[position()=3].
        var settings = new XPathSettings([
            new XPathNode("a", []),
            new XPathNode("b", [new XPathAttribute("id", "x"), new XPathAttribute(XPathAttribute.PositionName, "1")]),
            new XPathNode("c", [new XPathAttribute(XPathAttribute.PositionName, "3")])
        ]);
        var before = settings.XPath;

        // A null expectation covers a parent position that differs when the parents must be the
        // same, another node name, or a shorter path; the call must throw and leave the settings
        // unchanged.
        if (expected is null)
        {
            Assert.Throws<InvalidOperationException>(() => settings.ReconfigureByXPath(second, sameParents));
            Assert.Equal(before, settings.XPath);
        }
        else
        {
            settings.ReconfigureByXPath(second, sameParents);
            Assert.Equal(expected, settings.XPath);
        }
    }

    /// <summary>
    /// Up to ten values are all listed; with eleven the tooltip shows five and counts the rest, 11
    /// - 5 = 6 more. In both rows SampleValues is the first five values.
    /// </summary>
    [Theory]
    [InlineData(10, "1|2|3|4|5|6|7|8|9|10")]
    [InlineData(11, "1|2|3|4|5|... and 6 more (11 values in all)")]
    public void ColumnToolTip_ListsAllUpToTenValuesElseFiveAndTheCount(int rows, string expected)
    {
        var table = new DataTable();
        var column = table.Columns.Add("Column 1");
        for (var i = 1; i <= rows; i++)
            table.Rows.Add(i.ToString());

        var settings = new ColumnSettingsViewModel(column, new XPathSettings());

        // The | marks in the expected text stand for Environment.NewLine, so the check holds on
        // any platform.
        Assert.Equal(expected.Replace("|", Environment.NewLine), settings.ToolTipText);
        Assert.Equal("1, 2, 3, 4, 5", settings.SampleValues);
    }

    /// <summary>
    /// Adds the mode of each Create call to the shared list, then passes the call on to the wrapped
    /// factory.
    /// </summary>
    private sealed class RecordingFactory(IElementPickerFactory factory, List<RecorderOrPickerMode> created) : IElementPickerFactory
    {
        public IElementPicker Create(RecorderOrPickerMode mode)
        {
            created.Add(mode);
            return factory.Create(mode);
        }
    }
}
