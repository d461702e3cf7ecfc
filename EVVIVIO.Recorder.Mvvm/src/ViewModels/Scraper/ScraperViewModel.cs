/*
 * Coordinates element selection for a scraping session and sends the finished result over RPC. The
 * constructor wires commands from the empty-state, result and selection-window view models into
 * this class's commands, and binds picker mode, picker, column list and errors between them. Pick
 * operations show the selection window, build or reuse an ordered pair of element pickers and
 * share one `_cancelationTokenSource`. That source is replaced as each pick starts and is
 * cancelled by the window's cancel action, by Escape, or by Left Ctrl+K during a structure
 * selection. Failures go into `ErrorMessage`, which shows the error window and is then reset to
 * null.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using VALVINOR.Engine.Recorder;
using VALVINOR.Recorder;
using BR.XPath;
using Desktop.Core.Input;
using EVVIVIO.Recorder.Mvvm.Localization;
using EVVIVIO.Recorder.Options;
using EVVIVIO.Recorder.Picker;
using EVVIVIO.Recorder.Rpc;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;

namespace EVVIVIO.Recorder.Mvvm.ViewModels.Scraper;

public sealed partial class ScraperViewModel : ActivatableViewModel
{
    private readonly IRpcStreamFactory _rpcStreamFactory;
    private readonly IJsonRpcConnector _jsonRpcConnector;
    private readonly IHookEventListener _hookEventListener;
    /// <summary>
    /// Column XPath settings; the same instance is handed to
    /// `ScrapingResultViewModel.XpathSettings`, so columns added by `SelectColumnHandler` are
    /// visible there.
    /// </summary>
    private readonly ObservableCollection<XPathSettings> _xpathSettings = new();
    private readonly IRecorderApplicationOptions _applicationOptions;
    private readonly IElementPickerFactory _elementPickerFactory;
    private readonly ElementPickOptions _pickOptions;
    private readonly SelectionViewModel _selectionViewModel;

    /// <summary>
    /// Holds two pickers: the first node is the mode used for picking and the last is its
    /// desktop/web counterpart. `CreateVisualProviders` rebuilds it, and the mode lookup in the
    /// constructor throws if the current mode is absent.
    /// </summary>
    private LinkedList<(RecorderOrPickerMode mode, IElementPicker provider)> _visualProviders;
    /// <summary>
    /// Shared by every pick operation. The three pick commands replace it, and the key hooks and
    /// the window cancel action cancel it. Only `CommandToSelectStructElementAsync` disposes it, so
    /// a later Cancel on that instance throws `ObjectDisposedException`.
    /// </summary>
    private CancellationTokenSource _cancelationTokenSource = new();
    /// <summary>
    /// Set to true by the Left Ctrl+K handler just before it cancels a running structure selection.
    /// </summary>
    private bool _changeProvider;

    public ReactiveCommand<string, Unit> CompleteCommand { get; }

    [Reactive]
    public bool IsSelectedXpathSettingsIsNotEmpty { get; set; }

    [Reactive]
    public (string TextBlock, string Reason)? ErrorMessage { get; set; }

    [Reactive]
    public RecorderOrPickerMode CurrentPickerMode { get; set; }

    public EmptyViewModel EmptyViewModel { get; }

    public ScrapingResultViewModel ScrapingResultViewModel { get; }

    /// <summary>
    ///     Interaction with selection window to show.
    /// </summary>
    /// <returns>An object containing the result of the interaction.</returns>
    public Interaction<SelectionViewModel, IDisposable> ShowSelectionWindowInteraction { get; } = new();

    /// <summary>
    ///     Interaction with window to close.
    /// </summary>
    /// <returns>An object containing the result of the interaction.</returns>
    public Interaction<Unit, Unit> CloseWindow { get; } = new();

    /// <summary>
    ///     Interaction with error window to show
    /// </summary>
    public Interaction<(string TextBlock, string Reason)?, Unit> ShowErrorInteraction { get; } = new();

    /// <summary>
    ///     Interaction with error window to close
    /// </summary>
    public Interaction<Unit, Unit> CloseErrorInteraction { get; } = new();

    /// <summary>
    ///    Command to select struct.
    /// </summary>
    public ReactiveCommand<Unit, bool> SelectStructElement { get; }

    /// <summary>
    ///     Command to select the next page element.
    /// </summary>
    public ReactiveCommand<Unit, Unit> SelectNextPageElementCommand { get; }

    /// <summary>
    ///     Command to start selection columns 
    /// </summary>
    public ReactiveCommand<Unit, Unit> SelectColumnCommand { get; }

    public ScraperViewModel(
        IRpcStreamFactory rpcStreamFactory,
        IJsonRpcConnector jsonRpcConnector,
        IElementPickerFactory elementPickerFactory,
        IHookEventListener hookEventListener,
        IRecorderApplicationOptions applicationOptions,
        EmptyViewModel emptyViewModel,
        ScrapingResultViewModel scrapingResultViewModel,
        SelectionViewModel selectionViewModel)
    {
        _rpcStreamFactory = rpcStreamFactory;
        _jsonRpcConnector = jsonRpcConnector;
        _hookEventListener = hookEventListener;
        _applicationOptions = applicationOptions;
        _elementPickerFactory = elementPickerFactory;
        _selectionViewModel = selectionViewModel;
        EmptyViewModel = emptyViewModel;
        ScrapingResultViewModel = scrapingResultViewModel;
        _visualProviders = new LinkedList<(RecorderOrPickerMode mode, IElementPicker provider)>();

        // `IgnoreSelection` is the live Left Ctrl state, so picks are ignored while Ctrl is held.
        _pickOptions = new ElementPickOptions
        {
            RootElementOnly = false,
            IgnoreSelection = GetIgnoreSelectionObservable(),
            IgnoreCurrentProcess = true
        };

        SelectStructElement = ReactiveCommand.CreateFromTask(CommandToSelectStructElementAsync);
        CompleteCommand = ReactiveCommand.CreateFromTask<string>(CommandToCompleteAsync);
        SelectColumnCommand = ReactiveCommand.CreateFromTask(SelectColumnHandler);

        // The key hook subscriptions are made once here, and their handles are discarded.
        ChangeProviderObservable();
        CancelSelectionObservable();

        // Starting a scrape from the empty state runs the structure selection.
        EmptyViewModel
            .WhenAnyObservable(x => x.StartScrapingCommand)
            .InvokeCommand(SelectStructElement);
            
        // The window's cancel action aborts whichever pick currently owns the shared source.
        _selectionViewModel
            .WhenAnyObservable(x => x.CancelSelection)
            .Subscribe(_ =>
                {
                    _cancelationTokenSource.Cancel();
                });

        ScrapingResultViewModel.XpathSettings = _xpathSettings;

        ScrapingResultViewModel
            .WhenAnyObservable(x => x.RestartSelectionCommand)
            .InvokeCommand(SelectStructElement);

        ScrapingResultViewModel
            .WhenAnyObservable(x => x.CloseCommand)
            .SelectMany(_ => CloseWindow.Handle(Unit.Default))
            .Subscribe();

        ScrapingResultViewModel
            .WhenAnyObservable(x => x.CompleteCommand)
            .InvokeCommand(CompleteCommand);

        // Publishes whether at least one column setting exists.
        this.WhenAnyValue(x => x._xpathSettings.Count)
            .Select(x => x != 0)
            .BindTo(this, x => x.IsSelectedXpathSettingsIsNotEmpty);

        // Only a structure selection that returned true starts scraping; false from an error or an
        // empty selection does not.
        SelectStructElement
            .Where(x => x)
            .Select(_ => Unit.Default)
            .InvokeCommand(ScrapingResultViewModel.ScrapDataCommand);

        // For each mode other than None, the matching picker from `_visualProviders` is pushed to
        // the result view model. The lookup reads the `CurrentPickerMode` property rather than the
        // emitted value.
        this.WhenAnyValue(x => x.CurrentPickerMode)
            .Where(x => x != RecorderOrPickerMode.None)
            .Select(x => _visualProviders.First(a => a.mode == CurrentPickerMode).provider)
            .BindTo(ScrapingResultViewModel, x => x.ElementPicker);

        // Unlike the picker binding above, this also forwards None.
        this.WhenAnyValue(x => x.CurrentPickerMode)
            .BindTo(ScrapingResultViewModel, x => x.CurrentPickerMode);

        SelectNextPageElementCommand = ReactiveCommand.CreateFromTask(CommandToSelectNextPageElementAsync);
        ScrapingResultViewModel
            .WhenAnyObservable(x => x.SelectNextPageElementCommand)
            .InvokeCommand(SelectNextPageElementCommand);

        ScrapingResultViewModel
            .WhenAnyObservable(x => x.SelectColumnCommand)
            .InvokeCommand(SelectColumnCommand);

        // Errors raised by the result view model are routed through this class's error display.
        ScrapingResultViewModel
            .WhenAnyValue(x => x.ErrorMessage)
            .BindTo(this, x => x.ErrorMessage);

        // After the error window's handler completes, the value is reset to null. Because
        // `WhenAnyValue` emits only on change, the same error can then be shown again later.
        this.WhenAnyValue(x => x.ErrorMessage)
            .Where(x => x.HasValue)
            .Subscribe(async error =>
                {
                    await ShowErrorInteraction.Handle(error);
                    ErrorMessage = null;
                });
        
        // Opening the data table closes any visible error window.
        ScrapingResultViewModel
            .WhenAnyObservable(x => x.ShowDataTableCommand)
            .Subscribe(async _ =>
            {
                await CloseErrorInteraction.Handle(Unit.Default);
            });
    }

    /// <summary>
    ///      Method to display the selection window.
    /// </summary>
    /// <returns>Task with IDisposable window result.</returns>
    public async Task<IDisposable> ShowSelectionWindow()
    {
        // Returns the view's `IDisposable`, and disposing it closes the window. Callers hold it in
        // `using`, and dispose it early on failure so the window is gone before `ErrorMessage`
        // opens the error window.
        return await ShowSelectionWindowInteraction.Handle(_selectionViewModel);
    }

    /// <summary>
    /// Chooses the preferred mode and fills `_visualProviders` with that mode first and its
    /// counterpart second. If the result view model already has a picker and at least one column,
    /// its mode is kept. Otherwise the startup option chooses recorder versus picker, and
    /// `EmptyViewModel.IsDesktopVisualProvider` chooses desktop versus web. Example: startup
    /// `PickerWeb` with the desktop flag true gives `PickerDesktop` then `PickerWeb`.
    /// </summary>
    private void CreateVisualProviders()
    {
        _visualProviders.Clear();

        RecorderOrPickerMode currentMode;


        if (ScrapingResultViewModel is
            {
                XpathSettings: not null, ElementPicker: not null
            }
            && ScrapingResultViewModel.XpathSettings.Any())
        {
            currentMode = ScrapingResultViewModel.CurrentPickerMode;
        }
        else
        {
            currentMode = _applicationOptions.StartupRecorderPickerMode switch
            {
                RecorderOrPickerMode.RecorderDesktop or RecorderOrPickerMode.RecorderWeb => EmptyViewModel.IsDesktopVisualProvider ? RecorderOrPickerMode.RecorderDesktop : RecorderOrPickerMode.RecorderWeb,
                _ => EmptyViewModel.IsDesktopVisualProvider ? RecorderOrPickerMode.PickerDesktop : RecorderOrPickerMode.PickerWeb
            };
        }

        // Any mode that is not a recorder mode falls into the picker branch. Within it, every mode
        // except `PickerDesktop` puts `PickerWeb` first.
        switch (currentMode)
        {
            case RecorderOrPickerMode.RecorderDesktop or RecorderOrPickerMode.RecorderWeb:
                {
                    var first = currentMode == RecorderOrPickerMode.RecorderDesktop
                        ? RecorderOrPickerMode.RecorderDesktop
                        : RecorderOrPickerMode.RecorderWeb;

                    var last = currentMode == RecorderOrPickerMode.RecorderDesktop
                        ? RecorderOrPickerMode.RecorderWeb
                        : RecorderOrPickerMode.RecorderDesktop;

                    _visualProviders.AddFirst(CreateVisualProvider(first));
                    _visualProviders.AddLast(CreateVisualProvider(last));
                    break;
                }
            default:
                {

                    var first = currentMode == RecorderOrPickerMode.PickerDesktop
                        ? RecorderOrPickerMode.PickerDesktop
                        : RecorderOrPickerMode.PickerWeb;

                    var last = currentMode == RecorderOrPickerMode.PickerDesktop
                        ? RecorderOrPickerMode.PickerWeb
                        : RecorderOrPickerMode.PickerDesktop;

                    _visualProviders.AddFirst(CreateVisualProvider(first));
                    _visualProviders.AddLast(CreateVisualProvider(last));
                    break;
                }
        }
    }

    /// <summary>
    /// A null or empty XML string only closes the error window. Otherwise the message carries the
    /// next-page XPath (null if none was picked), the header and scroll flags and the current mode.
    /// The RPC stream and proxy are created per call and released in reverse order after the send.
    /// </summary>
    private async Task CommandToCompleteAsync(string xmlString, CancellationToken cancellationToken)
    {
        await CloseErrorInteraction.Handle(Unit.Default);

        if (!string.IsNullOrEmpty(xmlString))
        {
            var message = new ScraperMessage(xmlString, ScrapingResultViewModel.NextPageElementXPathSettings?.XPath, ScrapingResultViewModel.UseFirstRowAsHeader, ScrapingResultViewModel.UseVerticalScroll, ScrapingResultViewModel.UseHorizontalScroll, CurrentPickerMode);
            await using var stream = _rpcStreamFactory.GetRpcStream();
            using var server =
                _jsonRpcConnector.Attach<IScraperRpcServer>(stream);
            await server.SendPickerElementAsync(message, cancellationToken);
        }
    }

    private async Task<bool> CommandToSelectStructElementAsync()
    {
        await CloseErrorInteraction.Handle(Unit.Default);

        // Any running scrape is stopped before a new structure is picked.
        await ScrapingResultViewModel
            .CancelScraping();

        // Created before the window opens, so Escape during startup already targets this run.
        _cancelationTokenSource = new CancellationTokenSource();

        CreateVisualProviders();

        using var window = await ShowSelectionWindow();

        var cancellationToken = _cancelationTokenSource.Token;
        var result = false;

        try
        {
            // Receives the preferred picker's list node, so the counterpart is reachable through
            // the node.
            result = await SelectStructElementsAsync(
                _visualProviders
                    .First!,
                cancellationToken);
        }
        catch (Exception ex)
        {
            window.Dispose();
            ErrorMessage = (Resources.Scraper_CreateSelectStruct_ErrorMessage, ex.Message);
        }

        // Disposed on both success and failure.
        _cancelationTokenSource.Dispose();
        return result;
    }

    private IObservable<bool> GetIgnoreSelectionObservable()
    {
        // Only Left Ctrl counts; the right Control key is not matched.
        bool IsCtrlKey(IKeyboardEvent @event) => @event.KeyCode == Desktop.Core.Keyboard.EmulatedKeyCode.VK_LCONTROL;

        // Emits true on Left Ctrl down and false on key up. It starts with false so
        // `WithLatestFrom` has a value before any key is pressed.
        return _hookEventListener.KeyboardKeyDown
            .Where(IsCtrlKey)
            .Select(_ => true)
            .Merge(
                _hookEventListener.KeyboardKeyUp
                    .Where(IsCtrlKey)
                    .Select(_ => false))
            .StartWith(false);
    }

    private void ChangeProviderObservable()
    {
        bool KeyKPressed(IKeyboardEvent @event) => @event.KeyCode == Desktop.Core.Keyboard.EmulatedKeyCode.VK_K;

        var ignoreSelectionObservable =
            GetIgnoreSelectionObservable();

        // K is acted on only if Left Ctrl was down at that moment, as sampled through
        // `WithLatestFrom`.
        _ = _hookEventListener.KeyboardKeyDown
            .Where(@event => KeyKPressed(@event))
            .WithLatestFrom(ignoreSelectionObservable, (keyEvent, isCtrlPressed) => (keyEvent, isCtrlPressed))
            .Where(x => x.isCtrlPressed)
            .Subscribe(_ =>
            {
                // Blocks on the first value of `IsExecuting` to read whether a structure selection
                // is running. Outside one, Ctrl+K does nothing.
                if (SelectStructElement.IsExecuting.Take(1).Wait())
                {
                    _changeProvider = true;

                    _cancelationTokenSource.Cancel();
                }
            });
    }

    private void CancelSelectionObservable()
    {
        bool KeyEscPressed(IKeyboardEvent @event) => @event.KeyCode == Desktop.Core.Keyboard.EmulatedKeyCode.VK_ESCAPE;

        _ = _hookEventListener.KeyboardKeyDown
            .Where(@event => KeyEscPressed(@event))
            .Subscribe(_ =>
            {
                try
                {
                    // The source may already be disposed by a finished structure selection, so
                    // that exception is swallowed.
                    _cancelationTokenSource.Cancel();
                }
                catch (ObjectDisposedException)
                {

                }
            });
    }

    /// <summary>
    /// Picks the next-page element with the result view model's current picker and stores its XPath
    /// settings for `CommandToCompleteAsync`. A cancelled pick ends quietly, and other failures
    /// close the window and show an error.
    /// </summary>
    private async Task CommandToSelectNextPageElementAsync()
    {
        await CloseErrorInteraction.Handle(Unit.Default);

        _cancelationTokenSource = new CancellationTokenSource();

        using var window = await ShowSelectionWindow();
        try
        {
            var result = await ScrapingResultViewModel.ElementPicker.PickElementAsync(_pickOptions, _cancelationTokenSource.Token);
            ScrapingResultViewModel.NextPageElementXPathSettings = result.XPathSettings;
        }
        catch when (_cancelationTokenSource.Token.IsCancellationRequested)
        {

        }
        catch (Exception ex)
        {
            window.Dispose();
            ErrorMessage = (Resources.Scraper_CreateSelectNextPage_ErrorMessage, ex.Message);
        }
    }

    private IElementPicker CreateElementPicker(RecorderOrPickerMode mode)
    {
        return _elementPickerFactory.Create(
            mode);
    }

    /// <summary>
    /// Pairs the mode with a new picker from the factory, in the shape stored in
    /// `_visualProviders`.
    /// </summary>
    private (RecorderOrPickerMode mode, IElementPicker provider) CreateVisualProvider(RecorderOrPickerMode mode)
    {
        return (mode, CreateElementPicker(mode));
    }

    /// <summary>
    /// Adds a column from two picks. The first element's settings are reconfigured with the XPath
    /// of the second element, then appended to `_xpathSettings`, and data is re-scraped if
    /// possible.
    /// </summary>
    private async Task SelectColumnHandler()
    {
        await CloseErrorInteraction.Handle(Unit.Default);

        using var window = await ShowSelectionWindow();

        IElementPicker elementPicker;

        // Reuses the result view model's picker once columns exist. Otherwise the preferred
        // provider is used, and the list is built first if it is empty.
        if (
                ScrapingResultViewModel is
                {
                    XpathSettings: not null, ElementPicker: not null
                }
                && ScrapingResultViewModel.XpathSettings.Any())
        {
            elementPicker = ScrapingResultViewModel.ElementPicker;
        }
        else
        {
            if (_visualProviders.Count == 0)
            {
                CreateVisualProviders();
            }

            elementPicker = _visualProviders.First!.Value.provider;
        }

        _cancelationTokenSource = new CancellationTokenSource();
        var cancellationToken = _cancelationTokenSource.Token;

        try
        {
            _selectionViewModel.ShowSelectColumnToolTip = true;

            var firstResult = await elementPicker.PickElementAsync(_pickOptions, cancellationToken);

            // A null result or one without XPath settings ends the command with an error, and no
            // column is added.
            if (firstResult is null || firstResult.XPathSettings is null)
            {
                window.Dispose();
                ErrorMessage = (Resources.Scraper_CreateSelectColumnFirstElement_ErrorMessage, Resources.ScrapingResult_ErrorFindXPath_Message);
                return;
            }

            var columnXpathSettings = firstResult.XPathSettings;

            _selectionViewModel.ShowSelectColumnToolTip = true;

            var secondResult = await elementPicker.PickElementAsync(_pickOptions, cancellationToken);

            if (secondResult is null || secondResult.XPathSettings is null)
            {
                window.Dispose();
                ErrorMessage = (Resources.Scraper_CreateSelectColumnSecondElement_ErrorMessage, Resources.ScrapingResult_ErrorFindXPath_Message);
                return;
            }

            var columnPattern = secondResult.XPathSettings;

            // The first pick is the column entry that gets kept; the second only supplies the
            // XPath it is reconfigured with.
            columnXpathSettings.ReconfigureByXPath(columnPattern.XPath, false);

            _xpathSettings.Add(columnXpathSettings);

            // Reads the current `CanExecute` state, so scraping is skipped rather than attempted
            // when it is disabled.
            if (await ScrapingResultViewModel.ScrapDataCommand.CanExecute.Take(1))
            {
                await ScrapingResultViewModel.ScrapDataCommand.Execute();
            }
        }
        catch when (cancellationToken.IsCancellationRequested)
        {

        }
        catch (Exception ex)
        {
            window.Dispose();
            ErrorMessage = (Resources.Scraper_CreateSelectStruct_ErrorMessage, ex.Message);
        }
    }
}
