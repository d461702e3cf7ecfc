/*
 * Drives the scraper end to end through RecorderSession. Each test builds a fresh session, clicks
 * buttons or runs commands, queues XPath picks and polls with Until for the window or view-model
 * state it expects. Most tests start from PickOrdersAsync, which leaves two columns over two rows
 * of the orders table. On top of that they exercise one job: adding a column, choosing a next-page
 * element, editing or deleting column settings, editing the XPath, completing to the studio over
 * the session's pipe, or showing an error window.
 */
using Xunit;
using System.Xml.Serialization;
using Avalonia.Headless.XUnit;
using Avalonia.Input;
using Avalonia.VisualTree;
using BR.XPath;
using EVVIVIO.Recorder.Desktop;
using EVVIVIO.Recorder.Desktop.Views;
using EVVIVIO.Recorder.Rpc.StandIn;
using VALVINOR.Recorder;

namespace Program.Tests.Recorder;

/// <summary>
/// The scraper's jobs through its window and view models.
/// </summary>
public class ScraperJobsTests
{
    [AvaloniaFact]
    public void Start_OpensOnEmptyViewWithTheProviderChoice()
    {
        using var session = new RecorderSession();

        // A new session opens on the empty view with the result view hidden.
        Assert.True(session.Window.emptyView.IsVisible);
        Assert.False(session.Window.resultView.IsVisible);

        // Checking the radio button in the view reaches the view model's provider flag through its
        // binding.
        session.Window.emptyView.desktopRadioButton.IsChecked = true;
        Assert.True(session.ViewModel.EmptyViewModel.IsDesktopVisualProvider);
    }

    [AvaloniaFact]
    public async Task Structure_ShowsTheHintAndThePickFillsTheTable()
    {
        using var session = new RecorderSession();

        await session.PickOrdersAsync();

        // After the pick the selection window must close and the result view must show; the first
        // row holds the first order's number and customer, so the header row was not taken as
        // data.
        await RecorderSession.Until(() => session.Owned<SelectionWindow>() is null && session.Window.resultView.IsVisible);
        Assert.Equal(new object[] { "1001", "Alice" }, session.Result.DataTable!.Rows[0].ItemArray);
        // The mode stays RecorderWeb because the session starts in it and the desktop radio button
        // was never checked.
        Assert.Equal(RecorderOrPickerMode.RecorderWeb, session.ViewModel.CurrentPickerMode);
    }

    [AvaloniaFact]
    public async Task Structure_EscCancelsThePick()
    {
        using var session = new RecorderSession();
        RecorderSession.Click(session.Window.emptyView.startScrapping);
        await RecorderSession.Until(() => session.Owned<SelectionWindow>() is not null);

        // Escape while the selection window is open closes it without a result: the empty view
        // stays and no table is made.
        session.Press(Key.Escape);

        await RecorderSession.Until(() => session.Owned<SelectionWindow>() is null);
        Assert.True(session.Window.emptyView.IsVisible);
        Assert.Null(session.Result.DataTable);
    }

    [AvaloniaFact]
    public async Task Structure_CtrlKGoesOnWithTheOtherProvider()
    {
        using var session = new RecorderSession();
        RecorderSession.Click(session.Window.emptyView.startScrapping);
        await RecorderSession.Until(() => session.Owned<SelectionWindow>() is not null);

        // Ctrl is pressed alone and then K with the Control modifier; this must switch to the
        // desktop provider before the pick is read.
        session.Press(Key.LeftCtrl, RawInputModifiers.Control);
        session.Press(Key.K, RawInputModifiers.Control);
        // //List is found only in the desktop tree, since the page has ul and li, and its three
        // items give the three rows.
        session.Pick("//List");

        await RecorderSession.Until(() => session.Result.DataTable?.Rows.Count == 3);
        Assert.Equal(RecorderOrPickerMode.RecorderDesktop, session.ViewModel.CurrentPickerMode);
        Assert.Equal("1003", session.Result.DataTable!.Rows[2][0]);
    }

    [AvaloniaFact]
    public async Task Column_TwoPicksAddAColumnOfThePattern()
    {
        using var session = new RecorderSession();
        await session.PickOrdersAsync();

        RecorderSession.Click(session.Window.resultView.selectColumn);
        // The column's picks are queued only once the selection window's tooltip image is visible.
        await RecorderSession.Until(() => session.Owned<SelectionWindow>()?.toolTip.image.IsVisible == true);
        // The two links differ only in the li position, so the new column's XPath drops it: li[1]
        // and li[2] become li, and the sample values join both link texts.
        session.Pick("/html/body/ul/li[1]/a", "/html/body/ul/li[2]/a");

        await RecorderSession.Until(() => session.Result.Columns.Count == 3);
        Assert.Equal("/html/body/ul/li/a", session.Result.Columns[2].XPathSettings.XPath);
        Assert.Equal("First, Second", session.Result.Columns[2].SampleValues);
    }

    [AvaloniaFact]
    public async Task Column_APickWithoutXPathShowsTheErrorAndAddsNothing()
    {
        using var session = new RecorderSession();
        await session.PickOrdersAsync();

        RecorderSession.Click(session.Window.resultView.selectColumn);
        // An empty string is a pick with no XPath; the error must name the column's first element,
        // and the column count must stay at two.
        session.Pick("");

        await RecorderSession.Until(() => session.Owned<ErrorMessageWindow>() is not null);
        Assert.Equal("The first element of the column could not be picked", session.Owned<ErrorMessageWindow>()!.errorTitle.Text);
        Assert.Equal(2, session.Result.Columns.Count);
    }

    [AvaloniaFact]
    public async Task Column_BeforeAnyStructureTakesTheStartupProviderAndShowsItsError()
    {
        using var session = new RecorderSession();

        // The command runs straight on the view model before any structure exists, so the
        // session's startup mode, RecorderWeb by default, chooses the provider; the empty pick
        // then gives the same error as a column pick after a structure.
        session.ViewModel.SelectColumnCommand.Execute().Subscribe();
        session.Pick("");

        await RecorderSession.Until(() => session.Owned<ErrorMessageWindow>() is not null);
        Assert.Equal("The first element of the column could not be picked", session.Owned<ErrorMessageWindow>()!.errorTitle.Text);
    }

    [AvaloniaFact]
    public async Task NextPage_ThePickedElementIsKept()
    {
        using var session = new RecorderSession();
        await session.PickOrdersAsync();

        RecorderSession.Click(session.Window.resultView.nextPage);
        // The picked link comes back with both its attributes, class and href, in one predicate,
        // and the result view's text box shows it.
        session.Pick("//a[@class='next']");

        await RecorderSession.Until(() => session.Result.NextPageElementXPathSettings is not null);
        Assert.Equal("/html/body/a[@class='next' and @href='/2']", session.Result.NextPageElementXPathSettings!.XPath);
        Assert.Contains("@class='next'", session.Window.resultView.nextPageXPath.Text);
    }

    [AvaloniaFact]
    public async Task ColumnSettings_SampleValuesDeleteAndEdit()
    {
        using var session = new RecorderSession();
        await session.PickOrdersAsync();
        // Columns[1] is the customer column; SampleValues joins with a comma and a space, while
        // the tooltip puts each value on its own line.
        var second = session.Result.Columns[1];
        Assert.Equal("Alice, Bob", second.SampleValues);
        Assert.Equal($"Alice{Environment.NewLine}Bob", second.ToolTipText);

        second.EditCommand.Execute().Subscribe();
        await RecorderSession.Until(() => session.Owned<XPathEditorWindow>() is not null);
        session.Owned<XPathEditorWindow>()!.Close();

        // After the first column is deleted only the customer column is left, so in the rescraped
        // table the second row's first cell is the second customer.
        session.Result.Columns[0].DeleteCommand.Execute().Subscribe();
        await RecorderSession.Until(() => session.Result.Columns.Count == 1);
        Assert.Equal("Bob", session.Result.DataTable!.Rows[1][0]);
    }

    [AvaloniaFact]
    public async Task XPathEditor_TurnsNodesAndAttributesOffEditsAndBindsValues()
    {
        using var session = new RecorderSession();
        await session.PickOrdersAsync();
        // The settings object is kept so the editor's changes can be read from it; the editor is
        // used only once its attribute views are in the visual tree.
        var settings = session.Result.Columns[0].XPathSettings;

        session.Result.Columns[0].EditCommand.Execute().Subscribe();
        await RecorderSession.Until(() => session.Owned<XPathEditorWindow>()?.GetVisualDescendants().OfType<XPathAttributeView>().Any() == true);
        var editor = session.Owned<XPathEditorWindow>()!;
        var nodes = editor.GetVisualDescendants().OfType<XPathNodeView>().ToList();
        var table = nodes.Single(n => n.ViewModel!.Name == "table");
        var id = table.GetVisualDescendants().OfType<XPathAttributeView>().Single(a => a.ViewModel!.Name == "id");

        // Turning off the body node makes the path skip it with //, and accepting the edited id
        // value rewrites both the settings' XPath and the node view's xpath text.
        nodes.Single(n => n.ViewModel!.Name == "body").isEnabled.IsChecked = false;
        RecorderSession.Click(id.edit);
        id.valueEditor.Text = "list";
        RecorderSession.Click(id.accept);
        Assert.Equal("/html//table[@id='list']/tr/td[position()=1]", settings.XPath);
        Assert.Equal("table[@id='list']", table.xpath.Text);

        // Choosing a variable from the session's ScriptVariableNames puts {orderId} in place of
        // the quoted literal.
        id.variables.SelectedItem = "orderId";
        Assert.Equal("/html//table[@id={orderId}]/tr/td[position()=1]", settings.XPath);
        await RecorderSession.Until(() => id.variables.GetVisualDescendants().OfType<Avalonia.Controls.TextBlock>().Any(t => t.Text == "orderId"));

        // Turning off the id attribute removes the whole predicate from the table step.
        id.isEnabled.IsChecked = false;
        Assert.Equal("/html//table/tr/td[position()=1]", settings.XPath);

        // Closing the editor must scrape again, so the wait is for a new DataTable instance; with
        // the id off, the table step still matches the orders table and the first cell is the
        // first order number.
        var scraped = session.Result.DataTable;
        editor.Close();
        await RecorderSession.Until(() => session.Result.DataTable != scraped);
        Assert.Equal("1001", session.Result.DataTable!.Rows[0][0]);
    }

    [AvaloniaFact]
    public async Task Complete_TheResultReachesTheStudio()
    {
        using var session = new RecorderSession();
        using var output = new StringWriter();
        using var stop = new CancellationTokenSource();
        // A StudioScraperServer listens on the session's pipe name on a pool thread and writes
        // what it receives to the StringWriter; the token stops it once the output has been read.
        _ = Task.Run(() => new StudioScraperServer(output).ServeAsync(session.Options.PipeName, stop.Token));
        await session.PickOrdersAsync();
        RecorderSession.Click(session.Window.resultView.nextPage);
        session.Pick("//a[@class='next']");
        await RecorderSession.Until(() => session.Result.NextPageElementXPathSettings is not null);
        session.Window.resultView.firstRowAsHeader.IsChecked = true;

        RecorderSession.Click(session.Window.resultView.complete);

        // The closing tag of the serialized settings list marks the end of the output; the text
        // before the XML declaration carries the mode, the next-page XPath and the header flag.
        await RecorderSession.Until(() => output.ToString().Contains("</ArrayOfXPathSettings>"));
        stop.Cancel();
        var text = output.ToString();
        Assert.Contains("mode RecorderWeb, next page /html/body/a[@class='next' and @href='/2'], first row as header True", text);
        // Everything from the XML declaration on is deserialized as a list of XPathSettings and
        // compared, in order, with the XPaths of the result's columns.
        var xml = text[text.IndexOf("<?xml", StringComparison.Ordinal)..].Trim();
        var sent = (List<XPathSettings>)new XmlSerializer(typeof(List<XPathSettings>)).Deserialize(new StringReader(xml))!;
        Assert.Equal(session.Result.Columns.Select(c => c.XPathSettings.XPath), sent.Select(s => s.XPath));
    }

    [AvaloniaFact]
    public async Task ErrorWindow_StaysOpenWhenAColumnCanNotBeScraped()
    {
        using var session = new RecorderSession();
        await session.PickOrdersAsync();
        // Nodes[2] is the table step of the first column's path, after html and body, and its
        // first attribute is the id; marking that attribute as a C# expression must make the
        // scrape fail with the error window.
        session.Result.Columns[0].XPathSettings.Nodes[2].Attributes[0].IsCSharpExpression = true;

        session.Result.ScrapDataCommand.Execute().Subscribe();

        await RecorderSession.Until(() => session.Owned<ErrorMessageWindow>() is not null);
        Assert.Equal("The data could not be scraped", session.Owned<ErrorMessageWindow>()!.errorTitle.Text);
    }

    [AvaloniaFact]
    public async Task ErrorWindow_ShowsTitleAndReasonAndItsButtonClosesIt()
    {
        using var session = new RecorderSession();
        RecorderSession.Click(session.Window.emptyView.startScrapping);
        // The pick is queued straight after the click; //nothing matches no element of the page,
        // so the structure error names that path.
        session.Pick("//nothing");

        await RecorderSession.Until(() => session.Owned<ErrorMessageWindow>() is not null);
        var error = session.Owned<ErrorMessageWindow>()!;
        Assert.Equal("The structure could not be picked", error.errorTitle.Text);
        Assert.Equal("No element of the web page at //nothing.", error.errorDescription.Text);

        // The close button gets a routed Click event instead of going through
        // RecorderSession.Click, which needs a command.
        error.close.RaiseEvent(new Avalonia.Interactivity.RoutedEventArgs(Avalonia.Controls.Button.ClickEvent));
        await RecorderSession.Until(() => session.Owned<ErrorMessageWindow>() is null);
    }
}
