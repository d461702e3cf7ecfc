/*
 * Builds a scraper window for the view tests over the fixed HTML page and desktop tree in the two
 * constants. The window is joined through App.CreateScraperViewModel with a keyboard hook, a
 * named-pipe RPC stream factory and a JSON-RPC connector. Pick writes XPath strings to an
 * unbounded channel whose reader the picker factory holds, so a test can queue an answer before or
 * after it opens a selection. Until pumps the Avalonia dispatcher from the test's own thread, so
 * tests wait on conditions instead of awaiting real work. Dispose runs pending jobs, closes the
 * window and releases the hook.
 */
using Xunit;
using System.Threading.Channels;
using System.Xml;
using System.Xml.XPath;
using Avalonia.Controls;
using Avalonia.Headless;
using Avalonia.Input;
using Avalonia.Threading;
using Desktop.Core.Input.StandIn;
using EVVIVIO.Recorder.Desktop;
using EVVIVIO.Recorder.Desktop.Options;
using EVVIVIO.Recorder.Desktop.Rpc;
using EVVIVIO.Recorder.Mvvm.ViewModels.Scraper;
using EVVIVIO.Recorder.Picker;
using EVVIVIO.Recorder.Picker.StandIn;
using HtmlAgilityPack;
using VALVINOR.Recorder;

namespace Program.Tests.Recorder;

/// <summary>
/// The scraper window over a small page and desktop, joined as the App joins it; picks are the
/// lines written to <see cref="Pick"/>.
/// </summary>
internal sealed class RecorderSession : IDisposable
{
    /// <summary>
    /// Two order rows under one header row, a two-item list of links and a link with class next;
    /// PickOrdersAsync waits for exactly two data rows, so the header row is not counted among
    /// them.
    /// </summary>
    public const string Page = """
        <html><body>
          <table id="orders">
            <tr><th>Number</th><th>Customer</th></tr>
            <tr><td>1001</td><td>Alice</td></tr>
            <tr><td>1002</td><td>Bob</td></tr>
          </table>
          <ul><li><a>First</a></li><li><a>Second</a></li></ul>
          <a class="next" href="/2">Next</a>
        </body></html>
        """;

    /// <summary>
    /// Three list items, so a pick of the List gives three rows in the desktop tests.
    /// </summary>
    public const string Desktop = """
        <Desktop><Window Name="Orders"><List>
          <ListItem Name="1001" /><ListItem Name="1002" /><ListItem Name="1003" />
        </List></Window></Desktop>
        """;

    /// <summary>
    /// Unbounded, so TryWrite in Pick never fails for lack of room, and picks queued early wait in
    /// write order until they are read.
    /// </summary>
    private readonly Channel<string> _picks = Channel.CreateUnbounded<string>();
    private readonly WindowKeyboardHook _hook = new();

    /// <summary>
    /// startupMode becomes the options' startup picker mode; wrapFactory, when given, receives the
    /// document factory and returns the one the view model gets.
    /// </summary>
    public RecorderSession(RecorderOrPickerMode startupMode = RecorderOrPickerMode.RecorderWeb, Func<IElementPickerFactory, IElementPickerFactory>? wrapFactory = null)
    {
        // Picks complete on the UI thread, as they do in the program.
        SynchronizationContext.SetSynchronizationContext(new AvaloniaSynchronizationContext());
        var page = new HtmlDocument();
        page.LoadHtml(Page);
        // The desktop string is parsed as an XPathDocument; the factory gets only the reader side
        // of the channel, while the writer stays with Pick.
        var factory = new DocumentElementPickerFactory(page, new XPathDocument(XmlReader.Create(new StringReader(Desktop))), _picks.Reader);
        Options = new RecorderApplicationOptions
        {
            StartupRecorderPickerMode = startupMode,
            ScriptVariableNames = ["orderId"],
            PipeName = "recorder-test-" + Guid.NewGuid().ToString("N")
        };
        // Without wrapFactory the plain factory is passed; ScraperRulesTests wraps it to record
        // which modes are created.
        ViewModel = App.CreateScraperViewModel(Options, wrapFactory?.Invoke(factory) ?? factory, _hook,
            new PipeRpcStreamFactory(Options.PipeName), new JsonRpcConnector());
        Window = new ScraperWindow { ViewModel = ViewModel };
        Window.Show();
        // Runs the jobs queued by Show, so the opened window's pending work is done before a test
        // looks at it.
        Dispatcher.UIThread.RunJobs();
    }

    public RecorderApplicationOptions Options { get; }

    public ScraperViewModel ViewModel { get; }

    public ScraperWindow Window { get; }

    public ScrapingResultViewModel Result => ViewModel.ScrapingResultViewModel;

    /// <summary>
    /// Gives the last owned window of the type, or null; tests poll it to see selection, editor and
    /// error windows open and close.
    /// </summary>
    public T? Owned<T>() where T : Window => Window.OwnedWindows.OfType<T>().LastOrDefault();

    public void Pick(params string[] xpaths)
    {
        foreach (var xpath in xpaths)
            _picks.Writer.TryWrite(xpath);
    }

    /// <summary>
    /// Runs the bound command directly instead of simulating pointer input; a button without a
    /// command fails here.
    /// </summary>
    public static void Click(Button button) => button.Command!.Execute(button.CommandParameter);

    public void Press(Key key, RawInputModifiers modifiers = RawInputModifiers.None) =>
        Window.KeyPress(key, modifiers, PhysicalKey.None, null);

    /// <summary>
    /// Runs the UI thread's jobs until the condition holds; the test keeps the UI thread meanwhile.
    /// </summary>
    public static Task Until(Func<bool> condition)
    {
        // At most 1000 rounds with a 5 ms sleep each, so about five seconds plus job time before
        // the final assertion fails.
        for (var i = 0; i < 1000 && !condition(); i++)
        {
            Dispatcher.UIThread.RunJobs();
            Thread.Sleep(5);
        }

        // One more pass lets the last check see jobs queued during the final sleep.
        Dispatcher.UIThread.RunJobs();
        Assert.True(condition());
        // All the waiting has already happened synchronously; the completed task only lets callers
        // await it.
        return Task.CompletedTask;
    }

    /// <summary>
    /// Start selection and pick the orders table: two columns of two rows.
    /// </summary>
    public async Task PickOrdersAsync()
    {
        // The pick is queued only once the selection window exists, and the wait then ends on the
        // two data rows of the orders table.
        Click(Window.emptyView.startScrapping);
        await Until(() => Owned<SelectionWindow>() is not null);
        Pick("//table[@id='orders']");
        await Until(() => Result.DataTable?.Rows.Count == 2);
    }

    public void Dispose()
    {
        // Runs the jobs the test left queued before the window closes and the hook is disposed.
        Dispatcher.UIThread.RunJobs();
        Window.Close();
        _hook.Dispose();
    }
}
