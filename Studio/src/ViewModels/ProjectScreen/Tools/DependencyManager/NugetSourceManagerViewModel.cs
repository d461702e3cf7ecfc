/*
 * Loads the package sources from the given NuGet settings into an observable list that the view
 * edits through three commands, each of which changes the list and then writes the whole list back
 * through the same provider. Name and Source are the edit fields: selecting a source copies its
 * values into them, and Add and Update read them back trimmed. Add needs both fields filled,
 * Remove needs a selection, and Update needs both.
 */
using NuGet.Configuration;
using ReactiveUI;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;

namespace Studio.ViewModels.ProjectScreen.Tools.DependencyManager;

/// <summary>
/// Adds, changes and removes package sources; each change is saved to the NuGet.Config of the
/// settings at once.
/// </summary>
public class NugetSourceManagerViewModel : ReactiveObject
{
    private readonly PackageSourceProvider _provider;

    public NugetSourceManagerViewModel(ISettings settings)
    {
        _provider = new PackageSourceProvider(settings);
        Sources = new ObservableCollection<PackageSource>(_provider.LoadPackageSources());

        // Emits true only while both fields hold non-whitespace text; for example, Name "local"
        // with Source "   " gives false, so Add stays disabled.
        var hasInput = this.WhenAnyValue(x => x.Name, x => x.Source,
            (name, source) => !string.IsNullOrWhiteSpace(name) && !string.IsNullOrWhiteSpace(source));
        var hasSelection = this.WhenAnyValue(x => x.SelectedSource).Select(s => s is not null);

        Add = ReactiveCommand.Create(() =>
        {
            Sources.Add(new PackageSource(Source.Trim(), Name.Trim()));
            Save();
        }, hasInput);
        Update = ReactiveCommand.Create(() =>
        {
            // Replaces the entry at its own index instead of removing and re-adding it, so the
            // source keeps its place in the list that gets saved; the old IsEnabled flag carries
            // over.
            var index = Sources.IndexOf(SelectedSource!);
            Sources[index] = new PackageSource(Source.Trim(), Name.Trim(), SelectedSource!.IsEnabled);
            Save();
        }, hasInput.CombineLatest(hasSelection, (input, selection) => input && selection));
        Remove = ReactiveCommand.Create(() =>
        {
            Sources.Remove(SelectedSource!);
            Save();
        }, hasSelection);

        // A cleared selection (null) is filtered out, so the fields keep their last values instead
        // of being emptied.
        this.WhenAnyValue(x => x.SelectedSource)
            .WhereNotNull()
            .Subscribe(source =>
            {
                Name = source.Name;
                Source = source.Source;
            });
    }

    public ObservableCollection<PackageSource> Sources { get; }

    private PackageSource? _selectedSource;
    public PackageSource? SelectedSource { get => _selectedSource; set => this.RaiseAndSetIfChanged(ref _selectedSource, value); }

    private string _name = string.Empty;
    public string Name { get => _name; set => this.RaiseAndSetIfChanged(ref _name, value); }

    private string _source = string.Empty;
    public string Source { get => _source; set => this.RaiseAndSetIfChanged(ref _source, value); }

    public ReactiveCommand<Unit, Unit> Add { get; }

    public ReactiveCommand<Unit, Unit> Update { get; }

    public ReactiveCommand<Unit, Unit> Remove { get; }

    /// <summary>
    /// Writes the complete current list every time, so the saved contents and order match Sources
    /// after each command.
    /// </summary>
    private void Save() => _provider.SavePackageSources(Sources.ToList());
}
