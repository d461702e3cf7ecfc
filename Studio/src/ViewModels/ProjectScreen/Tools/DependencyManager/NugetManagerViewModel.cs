/*
 * Runs the dependency manager over a ProjectPackages for the project folder. A change of search,
 * source or installed mode reruns SearchAsync after 300 ms of quiet. Selecting a package runs
 * ShowPackageAsync, which sets SelectedVersion, and that runs ShowVersionAsync, which fills the
 * details through ShowDetails; Switch cancels the previous run of each. _installed and
 * _selectedMetadata carry the selection from these methods to ShowDetails and the install command.
 * Every question to the view goes through HandleOrSkip, so a missing view gives default answers.
 */
using NuGet.Common;
using NuGet.Configuration;
using NuGet.Frameworks;
using NuGet.Packaging.Core;
using NuGet.Protocol;
using NuGet.Protocol.Core.Types;
using NuGet.Versioning;
using ReactiveUI;
using Studio.Localization;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using VALVINOR.Logic.Steps.Events;

namespace Studio.ViewModels.ProjectScreen.Tools.DependencyManager;

/// <summary>
/// The dependency manager of a project: search of the selected source, the project's installed
/// packages, the selected package's details, and install, update, remove and restore into the
/// project's packages.config and packages folder. Sources come from the NuGet.Config that applies
/// to the project's folder.
/// </summary>
public class NugetManagerViewModel : ReactiveObject
{
    /// <summary>
    /// The project's packages.config and packages folder; every read or change of installed
    /// packages goes through it.
    /// </summary>
    private readonly ProjectPackages _packages;
    private readonly ISettings _settings;
    /// <summary>
    /// A single cache context shared by every metadata, version and download call of this view
    /// model.
    /// </summary>
    private readonly SourceCacheContext _cache = new();
    /// <summary>
    /// The metadata that ShowDetails last showed, or null when the details are empty; the install
    /// reads its dependency groups and licence flag.
    /// </summary>
    private IPackageSearchMetadata? _selectedMetadata;
    /// <summary>
    /// The installed identity of the selected package, set by ShowPackageAsync and compared by
    /// ShowDetails to choose between Install and Update.
    /// </summary>
    private PackageIdentity? _installed;
    /// <summary>
    /// Whether the last page came back full; NextPage does nothing while this is false.
    /// </summary>
    private bool _hasMorePages;
    /// <summary>
    /// Set after the first search, so the focus request goes out once.
    /// </summary>
    private bool _focusSet;

    /// <summary>
    /// Uses the settings that NuGet loads for the project directory from its NuGet.Config files.
    /// </summary>
    public NugetManagerViewModel(string projectDirectory)
        : this(projectDirectory, Settings.LoadDefaultSettings(projectDirectory))
    {
    }

    /// <summary>
    /// Sources are loaded before the pipelines subscribe. The first search, started by the initial
    /// values that WhenAnyValue emits, therefore already has a selected source.
    /// </summary>
    public NugetManagerViewModel(string projectDirectory, ISettings settings)
    {
        _packages = new ProjectPackages(projectDirectory);
        _settings = settings;
        LoadPackageSources();

        DownloadPackage = ReactiveCommand.CreateFromTask(DownloadPackageAsync);
        RemovePackage = ReactiveCommand.CreateFromTask(RemovePackageAsync);
        RestorePackages = ReactiveCommand.CreateFromTask(RestorePackagesAsync);
        RetrySearch = ReactiveCommand.CreateFromTask(() => SearchAsync(CancellationToken.None));
        NextPage = ReactiveCommand.CreateFromTask(NextPageAsync);
        // After the source editor closes, sources are reloaded from the same settings; a changed
        // selection then starts a new search through the pipeline.
        ShowNugetSourceEditorWindow = ReactiveCommand.CreateFromTask(async () =>
        {
            await ShowNugetSourceEditorInteraction.Handle(new NugetSourceManagerViewModel(_settings));
            LoadPackageSources();
        });

        // A new search term, source or mode starts a new search; a running one is cancelled.
        this.WhenAnyValue(x => x.Search, x => x.SelectedPackageSource, x => x.InstalledMode)
            .Throttle(TimeSpan.FromMilliseconds(300), RxApp.TaskpoolScheduler)
            .ObserveOn(RxApp.MainThreadScheduler)
            .Select(_ => Observable.FromAsync(SearchAsync))
            .Switch()
            .Subscribe();

        // Only the latest selection completes, because Switch disposes the previous load, which
        // cancels its token. The initial null that WhenAnyValue emits clears the details at start.
        this.WhenAnyValue(x => x.SelectedNugetModel)
            .Select(model => Observable.FromAsync(token => ShowPackageAsync(model, token)))
            .Switch()
            .Subscribe();

        // A newer version choice cancels a pending details load, in the same way as in the package
        // pipeline.
        this.WhenAnyValue(x => x.SelectedVersion)
            .Select(version => Observable.FromAsync(token => ShowVersionAsync(version, token)))
            .Switch()
            .Subscribe();
    }

    public ProjectPackages Packages => _packages;

    /// <summary>
    /// Packages shown per page of a search.
    /// </summary>
    public int PageSize { get; set; } = 25;

    /// <summary>
    /// Cleared and refilled by every search and extended by NextPage; its Count is the skip of the
    /// next page.
    /// </summary>
    public ObservableCollection<NugetManagerModel> NugetManagerModels { get; } = new();

    private string _search = string.Empty;
    public string Search { get => _search; set => this.RaiseAndSetIfChanged(ref _search, value); }

    private NugetManagerModel? _selectedNugetModel;
    public NugetManagerModel? SelectedNugetModel { get => _selectedNugetModel; set => this.RaiseAndSetIfChanged(ref _selectedNugetModel, value); }

    private IReadOnlyList<PackageSource> _packageSources = Array.Empty<PackageSource>();
    public IReadOnlyList<PackageSource> PackageSources { get => _packageSources; private set => this.RaiseAndSetIfChanged(ref _packageSources, value); }

    private PackageSource? _selectedPackageSource;
    public PackageSource? SelectedPackageSource { get => _selectedPackageSource; set => this.RaiseAndSetIfChanged(ref _selectedPackageSource, value); }

    private bool _installedMode;
    /// <summary>
    /// True lists the project's installed packages instead of searching the source, and changing it
    /// starts a new search.
    /// </summary>
    public bool InstalledMode { get => _installedMode; set => this.RaiseAndSetIfChanged(ref _installedMode, value); }

    private IReadOnlyList<VersionInfo> _versions = Array.Empty<VersionInfo>();
    public IReadOnlyList<VersionInfo> Versions { get => _versions; private set => this.RaiseAndSetIfChanged(ref _versions, value); }

    private VersionInfo? _selectedVersion;
    /// <summary>
    /// Set by ShowPackageAsync or by the view, and each change reloads the details.
    /// </summary>
    public VersionInfo? SelectedVersion { get => _selectedVersion; set => this.RaiseAndSetIfChanged(ref _selectedVersion, value); }

    private bool _isSelectedPackageInstalled;
    public bool IsSelectedPackageInstalled { get => _isSelectedPackageInstalled; private set => this.RaiseAndSetIfChanged(ref _isSelectedPackageInstalled, value); }

    private bool _canInstallPackage;
    public bool CanInstallPackage { get => _canInstallPackage; private set => this.RaiseAndSetIfChanged(ref _canInstallPackage, value); }

    private bool _canUpdatePackage;
    public bool CanUpdatePackage { get => _canUpdatePackage; private set => this.RaiseAndSetIfChanged(ref _canUpdatePackage, value); }

    private bool _isLoading;
    public bool IsLoading { get => _isLoading; private set => this.RaiseAndSetIfChanged(ref _isLoading, value); }

    private string _loadingMessage = string.Empty;
    public string LoadingMessage { get => _loadingMessage; private set => this.RaiseAndSetIfChanged(ref _loadingMessage, value); }

    /// <summary>
    /// True after a search or a next page fails; every new search clears it.
    /// </summary>
    private bool _canRetrySearch;
    public bool CanRetrySearch { get => _canRetrySearch; private set => this.RaiseAndSetIfChanged(ref _canRetrySearch, value); }

    private string? _title;
    public string? Title { get => _title; private set => this.RaiseAndSetIfChanged(ref _title, value); }

    private string? _description;
    public string? Description { get => _description; private set => this.RaiseAndSetIfChanged(ref _description, value); }

    private string? _currentVersion;
    public string? CurrentVersion { get => _currentVersion; private set => this.RaiseAndSetIfChanged(ref _currentVersion, value); }

    private string? _authors;
    public string? Authors { get => _authors; private set => this.RaiseAndSetIfChanged(ref _authors, value); }

    private string? _license;
    public string? License { get => _license; private set => this.RaiseAndSetIfChanged(ref _license, value); }

    private Uri? _licenseUrl;
    public Uri? LicenseUrl { get => _licenseUrl; private set => this.RaiseAndSetIfChanged(ref _licenseUrl, value); }

    private Uri? _projectUrl;
    public Uri? ProjectUrl { get => _projectUrl; private set => this.RaiseAndSetIfChanged(ref _projectUrl, value); }

    private string? _tags;
    public string? Tags { get => _tags; private set => this.RaiseAndSetIfChanged(ref _tags, value); }

    private string? _installedVersion;
    public string? InstalledVersion { get => _installedVersion; private set => this.RaiseAndSetIfChanged(ref _installedVersion, value); }

    private IReadOnlyList<PackageDependencyModel> _packageDependencies = Array.Empty<PackageDependencyModel>();
    public IReadOnlyList<PackageDependencyModel> PackageDependencies { get => _packageDependencies; private set => this.RaiseAndSetIfChanged(ref _packageDependencies, value); }

    public ReactiveCommand<Unit, Unit> DownloadPackage { get; }

    public ReactiveCommand<Unit, Unit> RemovePackage { get; }

    public ReactiveCommand<Unit, Unit> RestorePackages { get; }

    public ReactiveCommand<Unit, Unit> RetrySearch { get; }

    public ReactiveCommand<Unit, Unit> NextPage { get; }

    public ReactiveCommand<Unit, Unit> ShowNugetSourceEditorWindow { get; }

    public Interaction<(string Title, string Message), Unit> ShowErrorInteraction { get; } = new();

    /// <summary>
    /// Lists the packages whose licences must be accepted; the view answers true to go on.
    /// </summary>
    public Interaction<List<NugetLicenseConfirmModel>, bool> ConfirmLicensesInteraction { get; } = new();

    /// <summary>
    /// Receives the proposed version; the view may answer another one, or null to keep the
    /// proposal.
    /// </summary>
    public Interaction<NuGetVersion, NuGetVersion?> SelectVersionInteraction { get; } = new();

    /// <summary>
    /// Asked before reinstalling the version already installed; true goes ahead.
    /// </summary>
    public Interaction<Unit, bool> ErrorDuplicateInstallInteraction { get; } = new();

    public Interaction<Unit, Unit> SetSearchFocusInteraction { get; } = new();

    public Interaction<NugetSourceManagerViewModel, Unit> ShowNugetSourceEditorInteraction { get; } = new();

    /// <summary>
    /// The enabled sources of the settings; the selection keeps its source by name, else the first.
    /// </summary>
    private void LoadPackageSources()
    {
        // The name is taken before the list is replaced, since the new list holds new source
        // objects. A disabled or removed selection falls to the first enabled source, and with
        // none enabled the selection becomes null.
        var selected = SelectedPackageSource?.Name;
        PackageSources = new PackageSourceProvider(_settings).LoadPackageSources().Where(s => s.IsEnabled).ToList();
        SelectedPackageSource = PackageSources.FirstOrDefault(s => s.Name == selected) ?? PackageSources.FirstOrDefault();
    }

    /// <summary>
    /// Builds a repository for the selected source on every read; with no source it is null, and
    /// search, versions and install do nothing.
    /// </summary>
    private SourceRepository? SelectedRepository
        => SelectedPackageSource is null ? null : Repository.Factory.GetCoreV3(SelectedPackageSource);

    /// <summary>
    /// Each search starts from an empty list with no further pages, and retry stays disabled until
    /// it fails.
    /// </summary>
    private async Task SearchAsync(CancellationToken token)
    {
        IsLoading = true;
        LoadingMessage = UIElements.NugetManagerWindow_Loading_Search;
        CanRetrySearch = false;
        NugetManagerModels.Clear();
        _hasMorePages = false;
        try
        {
            // Installed mode lists packages.config entries; otherwise the first page of the
            // selected source is loaded. Cancellation, raised by the pipeline when a newer search
            // replaces this one, ends the search silently.
            if (InstalledMode)
                await LoadInstalledAsync(token);
            else
                await LoadPageAsync(0, token);
        }
        catch (OperationCanceledException)
        {
        }
        catch (Exception ex)
        {
            // Other failures allow a retry and are shown through the view.
            CanRetrySearch = true;
            await ShowErrorAsync(ex.Message);
        }
        finally
        {
            IsLoading = false;
        }

        // The search box gets focus once, after the first search, whether that search succeeded,
        // failed or was cancelled; with no view bound nothing happens.
        if (!_focusSet)
        {
            _focusSet = true;
            await HandleOrSkip(SetSearchFocusInteraction, Unit.Default);
        }
    }

    /// <summary>
    /// Works only for source searches that follow a full page. The skip is the number already
    /// listed, so with 25 shown the next request starts at 25, and failures enable retry.
    /// </summary>
    private async Task NextPageAsync()
    {
        if (InstalledMode || !_hasMorePages || SelectedRepository is null)
            return;
        try
        {
            await LoadPageAsync(NugetManagerModels.Count, CancellationToken.None);
        }
        catch (Exception ex)
        {
            CanRetrySearch = true;
            await ShowErrorAsync(ex.Message);
        }
    }

    private async Task LoadPageAsync(int skip, CancellationToken token)
    {
        if (SelectedRepository is not { } repository)
            return;
        var search = await repository.GetResourceAsync<PackageSearchResource>(token);
        // Asks the source for one page of PageSize results starting at skip, prereleases included.
        var results = (await search.SearchAsync(Search ?? string.Empty, new SearchFilter(includePrerelease: true),
            skip, PageSize, NullLogger.Instance, token)).ToList();
        // A search cancelled while the request ran stops here, before the list is touched.
        token.ThrowIfCancellationRequested();
        // Installed ids are read again from packages.config for each page and compared ignoring
        // case, to mark listed packages as installed.
        var installed = _packages.ReadPackagesConfig().Select(p => p.PackageIdentity.Id).ToHashSet(StringComparer.OrdinalIgnoreCase);
        // A source need not keep one order between searches, so a package already listed is left out.
        var listed = NugetManagerModels.Select(m => m.Identity.Id).ToHashSet(StringComparer.OrdinalIgnoreCase);
        foreach (var metadata in results.Where(m => listed.Add(m.Identity.Id)))
            NugetManagerModels.Add(new NugetManagerModel(metadata, installed.Contains(metadata.Identity.Id)));
        // With PageSize 25, 25 results allow another page and 17 do not; results count before
        // duplicates are left out.
        _hasMorePages = results.Count == PageSize;
    }

    /// <summary>
    /// The packages of packages.config that match the search, described by their packages folder,
    /// or by the selected source when the folder lacks them.
    /// </summary>
    private async Task LoadInstalledAsync(CancellationToken token)
    {
        // Filters packages.config entries by a case-insensitive substring of the search, so an
        // empty search lists them all; metadata is fetched one package at a time.
        foreach (var package in _packages.ReadPackagesConfig()
                     .Where(p => p.PackageIdentity.Id.Contains(Search ?? string.Empty, StringComparison.OrdinalIgnoreCase)))
        {
            var metadata = await GetMetadataAsync(package.PackageIdentity, token);
            token.ThrowIfCancellationRequested();
            // A package that no repository describes still appears, with metadata built from its
            // id and version alone.
            NugetManagerModels.Add(new NugetManagerModel(
                metadata ?? PackageSearchMetadataBuilder.FromIdentity(package.PackageIdentity).Build(), isHead: true));
        }
    }

    private async Task<IPackageSearchMetadata?> GetMetadataAsync(PackageIdentity identity, CancellationToken token)
    {
        // A package already extracted is read from the packages folder first and the selected
        // source second; any other package reads the selected source first. OfType drops a null
        // SelectedRepository, leaving only the folder.
        var repositories = new[] { Repository.Factory.GetCoreV3(_packages.PackagesFolder), SelectedRepository };
        if (!_packages.IsInPackagesFolder(identity))
            Array.Reverse(repositories);
        foreach (var repository in repositories.OfType<SourceRepository>())
        {
            try
            {
                var resource = await repository.GetResourceAsync<PackageMetadataResource>(token);
                // When cancellation has been requested the exception passes the filter untouched
                // and stops the lookup.
                if (await resource.GetMetadataAsync(identity, _cache, NullLogger.Instance, token) is { } metadata)
                    return metadata;
            }
            catch (Exception) when (!token.IsCancellationRequested)
            {
                // An unreadable source leaves the other one to describe the package.
            }
        }
        // Neither repository had the package, or both failed.
        return null;
    }

    /// <summary>
    /// The versions of the selected package in the source (its own version when the source has
    /// none), then the installed version or else the newest is chosen through the view.
    /// </summary>
    private async Task ShowPackageAsync(NugetManagerModel? model, CancellationToken token)
    {
        // The installed identity is set before any await, so ShowDetails, reached through
        // SelectedVersion, compares against this package's installed version.
        _installed = model is null ? null : _packages.FindInstalled(model.Identity.Id);
        IsSelectedPackageInstalled = _installed is not null;
        InstalledVersion = _installed?.Version.ToNormalizedString();
        // No selection clears the versions and details; setting SelectedVersion to null also
        // reruns ShowVersionAsync, which clears the details again.
        if (model is null)
        {
            Versions = Array.Empty<VersionInfo>();
            SelectedVersion = null;
            ShowDetails(null);
            return;
        }

        IEnumerable<NuGetVersion> versions = Array.Empty<NuGetVersion>();
        try
        {
            if (SelectedRepository is { } repository)
            {
                var find = await repository.GetResourceAsync<FindPackageByIdResource>(token);
                versions = await find.GetAllVersionsAsync(model.Identity.Id, _cache, NullLogger.Instance, token);
            }
        }
        catch (Exception) when (!token.IsCancellationRequested)
        {
            // The installed package of an unreadable source still shows its own version.
        }
        token.ThrowIfCancellationRequested();
        var list = versions.ToList();
        // When the source lists nothing or cannot be read, the package's own version is the only
        // choice: a result at 1.2.0 gives Versions [1.2.0].
        if (list.Count == 0)
            list.Add(model.Identity.Version);
        // Newest first, so Versions[0] is the newest version.
        Versions = list.OrderByDescending(v => v).Select(v => new VersionInfo(v)).ToList();

        // Installed 1.0.0 with 2.0.0 and 1.0.0 in the source proposes 1.0.0; not installed, it
        // proposes 2.0.0. Null or no view keeps the proposal, and an answer missing from the list
        // falls back to the newest version.
        var wanted = _installed?.Version ?? Versions[0].Version;
        var chosen = await HandleOrSkip(SelectVersionInteraction, wanted) ?? wanted;
        // Setting SelectedVersion triggers ShowVersionAsync through the pipeline, which loads the
        // details of that version.
        SelectedVersion = Versions.FirstOrDefault(v => v.Version == chosen) ?? Versions[0];
    }

    private async Task ShowVersionAsync(VersionInfo? version, CancellationToken token)
    {
        // The model is read when the version arrives, so the details belong to the package
        // selected now.
        var model = SelectedNugetModel;
        IPackageSearchMetadata? metadata = null;
        if (model is not null && version is not null)
        {
            // Metadata comes from the folder or the source. Failing both, the search result's own
            // metadata serves only when it is for this same version, otherwise the details are
            // empty.
            metadata = await GetMetadataAsync(new PackageIdentity(model.Identity.Id, version.Version), token)
                ?? (model.Identity.Version == version.Version ? model.Metadata : null);
            token.ThrowIfCancellationRequested();
        }
        ShowDetails(metadata);
    }

    private void ShowDetails(IPackageSearchMetadata? metadata)
    {
        _selectedMetadata = metadata;
        // A blank title falls back to the package id.
        Title = metadata is null ? null : string.IsNullOrWhiteSpace(metadata.Title) ? metadata.Identity.Id : metadata.Title;
        Description = metadata?.Description;
        CurrentVersion = metadata?.Identity.Version.ToNormalizedString();
        Authors = metadata?.Authors;
        License = metadata?.LicenseMetadata?.License;
        LicenseUrl = metadata?.LicenseUrl;
        ProjectUrl = metadata?.ProjectUrl;
        Tags = metadata?.Tags;
        // One model per dependency group; no metadata gives an empty list.
        PackageDependencies = metadata?.DependencySets.Select(g => new PackageDependencyModel(g)).ToList()
            ?? (IReadOnlyList<PackageDependencyModel>)Array.Empty<PackageDependencyModel>();

        // Install shows for a package not installed, or for its installed version (which asks
        // first); Update shows for another version of an installed package.
        var chosen = SelectedVersion?.Version;
        // With a package installed at 1.0.0, choosing 1.0.0 enables Install and choosing 2.0.0
        // enables Update. With no version chosen, both are false.
        CanInstallPackage = chosen is not null && (_installed is null || _installed.Version == chosen);
        CanUpdatePackage = chosen is not null && _installed is not null && _installed.Version != chosen;
    }

    /// <summary>
    /// Installs or updates the selected package at the chosen version with the dependencies it
    /// needs: asks first when that version is installed already, and asks for the licences of those
    /// packages that require it.
    /// </summary>
    private async Task DownloadPackageAsync()
    {
        // Needs a selected package, version and source; the identity pairs the package id with the
        // chosen version.
        if (SelectedNugetModel is not { } model || SelectedVersion is null || SelectedRepository is not { } repository)
            return;
        var identity = new PackageIdentity(model.Identity.Id, SelectedVersion.Version);
        var installed = _packages.FindInstalled(identity.Id);

        // Reinstalling the installed version goes ahead only if the view answers true; with no
        // view bound, HandleOrSkip gives false and nothing happens.
        if (installed is not null && installed.Version == identity.Version
            && !await HandleOrSkip(ErrorDuplicateInstallInteraction, Unit.Default))
            return;

        IsLoading = true;
        LoadingMessage = string.Format(UIElements.NugetManagerWindow_Loading_Install, identity);
        try
        {
            // The selected package comes first, described by the shown metadata or by its identity
            // alone. Dependencies follow it, so with A needing B and B needing C the list is A, B,
            // C and the installs run C, B, A.
            var packages = new List<IPackageSearchMetadata> { _selectedMetadata ?? PackageSearchMetadataBuilder.FromIdentity(identity).Build() };
            await AddDependenciesAsync(repository, packages[0], packages);
            var licenses = packages.Where(p => p.RequireLicenseAcceptance).Select(p => new NugetLicenseConfirmModel(p)).ToList();
            // Declined licences, or no view to ask, end the install before any download; the
            // finally block still clears loading.
            if (licenses.Count > 0 && !await HandleOrSkip(ConfirmLicensesInteraction, licenses))
                return;

            // Dependencies first, so the package is written after what it needs.
            foreach (var package in packages.Select(p => p.Identity).Reverse())
            {
                // Every listed package is downloaded and extracted along with the version it
                // replaces, if any. packages.config changes only when there was no entry or the
                // version differs: 1.0 installed and 1.2 needed gives replaced 1.0 and a rewritten
                // entry.
                var replaced = _packages.FindInstalled(package.Id);
                await InstallAsync(repository, package, replaced);
                if (replaced is null || replaced.Version != package.Version)
                    _packages.WriteEntry(package, replaced);
            }
            // Activities reload and listeners are told of the change, with no restore error.
            LoadActivities(isRestoreError: false);
            await RefreshAsync(model);
        }
        catch (Exception ex)
        {
            await ShowErrorAsync(ex.Message);
        }
        finally
        {
            IsLoading = false;
        }
    }

    /// <summary>
    /// Adds the dependencies that the package lists for the project's framework, as NuGet does for
    /// packages.config: one installed in a version within its range stays, else the lowest version
    /// of the source within the range comes, with its own dependencies.
    /// </summary>
    private async Task AddDependenciesAsync(SourceRepository repository, IPackageSearchMetadata metadata, List<IPackageSearchMetadata> packages)
    {
        // The dependency group nearest the project's target framework applies; a package with no
        // suitable group adds nothing.
        var group = NuGetFrameworkUtility.GetNearest(metadata.DependencySets, ProjectPackages.TargetFramework, g => g.TargetFramework);
        foreach (var dependency in group?.Packages ?? Enumerable.Empty<PackageDependency>())
        {
            // A dependency is skipped when an installed version satisfies its range, or when the
            // list already holds its id, ignoring case; the second check also ends cycles. For
            // example, range [1.0, ) with 1.5 installed is skipped.
            if (_packages.FindInstalled(dependency.Id) is { } installed && dependency.VersionRange.Satisfies(installed.Version)
                || packages.Any(p => string.Equals(p.Identity.Id, dependency.Id, StringComparison.OrdinalIgnoreCase)))
                continue;
            var resource = await repository.GetResourceAsync<PackageMetadataResource>();
            var versions = await resource.GetMetadataAsync(dependency.Id, includePrerelease: true, includeUnlisted: false, _cache, NullLogger.Instance, CancellationToken.None);
            // Takes the lowest listed version within range, prerelease included: for >= 2.0 with
            // 1.9, 2.1 and 3.0 available, 2.1. If none is in range this throws, ending the install
            // before anything is downloaded.
            var lowest = versions.Where(v => dependency.VersionRange.Satisfies(v.Identity.Version)).MinBy(v => v.Identity.Version)
                ?? throw new InvalidOperationException($"{dependency} is not in {repository.PackageSource.Source}.");
            packages.Add(lowest);
            // Depth first: the dependency's own dependencies are added right after it.
            await AddDependenciesAsync(repository, lowest, packages);
        }
    }

    private async Task InstallAsync(SourceRepository repository, PackageIdentity identity, PackageIdentity? replaced)
    {
        var find = await repository.GetResourceAsync<FindPackageByIdResource>();
        using var nupkg = new MemoryStream();
        // The package is downloaded whole into memory; a source that lacks it throws, naming the
        // package and the source.
        if (!await find.CopyNupkgToStreamAsync(identity.Id, identity.Version, nupkg, _cache, NullLogger.Instance, CancellationToken.None))
            throw new InvalidOperationException($"{identity} is not in {repository.PackageSource.Source}.");
        // The copy leaves the stream at its end, so it is rewound before extraction.
        nupkg.Position = 0;
        await _packages.ExtractAsync(identity, nupkg, replaced, CancellationToken.None);
    }

    private async Task RemovePackageAsync()
    {
        // Does nothing unless the selected package is installed; the installed identity is
        // removed, not the selected version.
        if (SelectedNugetModel is not { } model || _packages.FindInstalled(model.Identity.Id) is not { } installed)
            return;
        IsLoading = true;
        LoadingMessage = string.Format(UIElements.NugetManagerWindow_Loading_Remove, installed);
        try
        {
            _packages.Remove(installed);
            await RefreshAsync(model);
        }
        catch (Exception ex)
        {
            await ShowErrorAsync(ex.Message);
        }
        finally
        {
            IsLoading = false;
        }
    }

    /// <summary>
    /// Brings every package of packages.config that the packages folder lacks back from the
    /// sources, the selected one first.
    /// </summary>
    private async Task RestorePackagesAsync()
    {
        IsLoading = true;
        LoadingMessage = UIElements.NugetManagerWindow_Loading_Restore;
        var failed = new List<string>();
        try
        {
            // OrderBy is stable, so the selected source goes first and the others keep their
            // order: X, Y, Z with Y selected gives Y, X, Z.
            var sources = PackageSources.OrderBy(s => s == SelectedPackageSource ? 0 : 1).ToList();
            foreach (var package in _packages.ReadPackagesConfig().Where(p => !_packages.IsInPackagesFolder(p.PackageIdentity)))
            {
                var restored = false;
                foreach (var source in sources)
                {
                    try
                    {
                        // Restore passes no replaced version and leaves packages.config alone; the
                        // first source that yields the package wins.
                        await InstallAsync(Repository.Factory.GetCoreV3(source), package.PackageIdentity, null);
                        restored = true;
                        break;
                    }
                    catch (Exception)
                    {
                        // The next source may have it.
                    }
                }
                if (!restored)
                    failed.Add(package.PackageIdentity.ToString());
            }
        }
        finally
        {
            IsLoading = false;
        }
        // Activities reload and the broadcast goes out even when some packages failed, with
        // IsRestoreError set; the error then lists the failed identities separated by commas.
        LoadActivities(isRestoreError: failed.Count > 0);
        if (failed.Count > 0)
            await ShowErrorAsync(string.Format(UIElements.DependencyManager_Error_Restore, string.Join(", ", failed)));
    }

    private void LoadActivities(bool isRestoreError)
    {
        // PackageActivities reloads from the project's packages. A LoadNugetBroadcast on
        // ReactiveUI's message bus then tells any listener, with IsRestoreError marking a restore
        // that left packages missing.
        PackageActivities.Load(_packages);
        MessageBus.Current.SendMessage(new LoadNugetBroadcast { IsRestoreError = isRestoreError });
    }

    /// <summary>
    /// After a change of the project's packages: the list in installed mode, and the details.
    /// </summary>
    private async Task RefreshAsync(NugetManagerModel model)
    {
        // In installed mode the whole list is searched again, so a removed package drops out.
        // Otherwise only the selected package's versions and details are redone, and the list's
        // installed marks stay as they were.
        if (InstalledMode)
            await SearchAsync(CancellationToken.None);
        else
            await ShowPackageAsync(model, CancellationToken.None);
    }

    /// <summary>
    /// With no view bound, the message is dropped.
    /// </summary>
    private async Task ShowErrorAsync(string message)
        => await HandleOrSkip(ShowErrorInteraction, (UIElements.DependencyManager_Error_Title, message));

    /// <summary>
    /// Asks the view; with no view bound the answer is the output type's default.
    /// </summary>
    private static async Task<TOutput?> HandleOrSkip<TInput, TOutput>(Interaction<TInput, TOutput> interaction, TInput input)
    {
        // Handle throws UnhandledInteractionException when no handler is registered. That case
        // returns default, so confirmations read as false and a chosen version as null.
        try
        {
            return await interaction.Handle(input);
        }
        catch (UnhandledInteractionException<TInput, TOutput>)
        {
            return default;
        }
    }
}
