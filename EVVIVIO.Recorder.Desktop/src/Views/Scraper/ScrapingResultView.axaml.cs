/*
 * Code-behind of the scraping result control. Inside WhenActivated it binds the result commands,
 * columns, rows, next-page text and the three options to ScrapingResultViewModel. It also answers
 * the view model's XPath editor request with a modal dialog, and every binding is disposed when
 * the control deactivates.
 */
using System.Reactive;
using System.Reactive.Disposables;
using Avalonia.Controls;
using Avalonia.ReactiveUI;
using EVVIVIO.Recorder.Desktop.Localization;
using EVVIVIO.Recorder.Mvvm.ViewModels;
using EVVIVIO.Recorder.Mvvm.ViewModels.Scraper;
using ReactiveUI;

namespace EVVIVIO.Recorder.Desktop.Views.Scraper;

/// <summary>
/// The scraped table under its columns' settings, the options that go out with it, and the
/// XPath editor that a column's edit opens.
/// </summary>
public partial class ScrapingResultView : ReactiveUserControl<ScrapingResultViewModel>
{
    public ScrapingResultView()
    {
        InitializeComponent();

        this.WhenActivated(d =>
        {
            this.BindCommand(ViewModel, vm => vm.SelectColumnCommand, v => v.selectColumn).DisposeWith(d);
            this.BindCommand(ViewModel, vm => vm.SelectNextPageElementCommand, v => v.nextPage).DisposeWith(d);
            this.BindCommand(ViewModel, vm => vm.RestartSelectionCommand, v => v.restart).DisposeWith(d);
            this.BindCommand(ViewModel, vm => vm.CloseCommand, v => v.close).DisposeWith(d);
            this.BindCommand(ViewModel, vm => vm.CompleteCommand, v => v.complete).DisposeWith(d);

            this.OneWayBind(ViewModel, vm => vm.Columns, v => v.columns.ItemsSource).DisposeWith(d);
            // Rows come from DataTable.Rows; a null table gives a null items source, so the grid
            // empties.
            this.OneWayBind(ViewModel, vm => vm.DataTable, v => v.rows.ItemsSource, table => table?.Rows).DisposeWith(d);
            // With no next-page element the fixed text shows; otherwise the format string receives
            // the XPath as its single argument.
            this.OneWayBind(ViewModel, vm => vm.NextPageElementXPathSettings, v => v.nextPageXPath.Text,
                settings => settings is null
                    ? UI.ScrapingResult_TextBlock_NoNextPage
                    : string.Format(UI.ScrapingResult_TextBlock_NextPage_Format, settings.XPath)).DisposeWith(d);

            // Two-way: ticking a box sets the view model's flag, and a change of the flag updates
            // the box.
            this.Bind(ViewModel, vm => vm.UseFirstRowAsHeader, v => v.firstRowAsHeader.IsChecked).DisposeWith(d);
            this.Bind(ViewModel, vm => vm.UseVerticalScroll, v => v.verticalScroll.IsChecked).DisposeWith(d);
            this.Bind(ViewModel, vm => vm.UseHorizontalScroll, v => v.horizontalScroll.IsChecked).DisposeWith(d);

            this.BindInteraction(ViewModel, vm => vm.ShowXPathEditorInteraction, ShowXPathEditorAsync).DisposeWith(d);
        });
    }

    /// <summary>
    /// The editor gets the view model's node list as its DataContext and opens modally over this
    /// control's window. The output is set only after the dialog closes, so the view model's await
    /// of the interaction resumes only then.
    /// </summary>
    private async Task ShowXPathEditorAsync(IInteractionContext<IReadOnlyList<XPathNodeViewModel>, Unit> context)
    {
        var editor = new XPathEditorWindow { DataContext = context.Input };
        await editor.ShowDialog((Window)TopLevel.GetTopLevel(this)!);
        context.SetOutput(Unit.Default);
    }
}
