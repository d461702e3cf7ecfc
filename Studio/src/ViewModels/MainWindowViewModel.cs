using ReactiveUI;
using Studio.Localization;
using Studio.ViewModels.ProjectScreen.Tools.DependencyManager;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using VALVINOR.Logic;
using VALVINOR.Logic.Savers;
using VALVINOR.Logic.Steps.Events;

namespace Studio.ViewModels;

/// <summary>
/// The studio's main window: the steps of a script, read with the activities of its project's
/// packages, and the project's dependency manager. The project is the script's folder.
/// </summary>
public class MainWindowViewModel : ReactiveObject
{
    public MainWindowViewModel(string scriptPath)
    {
        ScriptPath = Path.GetFullPath(scriptPath);
        ProjectDirectory = Path.GetDirectoryName(ScriptPath)!;
        Packages = new ProjectPackages(ProjectDirectory);
        Title = string.Format(UIElements.MainWindow_Title, Path.GetFileName(ScriptPath));

        ShowDependencyManager = ReactiveCommand.CreateFromTask(async () =>
        {
            await ShowDependencyManagerInteraction.Handle(new NugetManagerViewModel(ProjectDirectory));
        });

        // After an install or a restore the script is read again, so its steps find the activities
        // that the packages brought.
        MessageBus.Current.Listen<LoadNugetBroadcast>()
            .ObserveOn(RxApp.MainThreadScheduler)
            .Subscribe(_ => LoadScript());

        PackageActivities.Load(Packages);
        LoadScript();
    }

    public string ScriptPath { get; }

    public string ProjectDirectory { get; }

    public ProjectPackages Packages { get; }

    public string Title { get; }

    private Script? _script;
    public Script? Script { get => _script; private set => this.RaiseAndSetIfChanged(ref _script, value); }

    private IReadOnlyList<AbstractStep> _steps = Array.Empty<AbstractStep>();
    public IReadOnlyList<AbstractStep> Steps { get => _steps; private set => this.RaiseAndSetIfChanged(ref _steps, value); }

    private AbstractStep? _selectedStep;
    public AbstractStep? SelectedStep { get => _selectedStep; set => this.RaiseAndSetIfChanged(ref _selectedStep, value); }

    private string _status = string.Empty;
    public string Status { get => _status; private set => this.RaiseAndSetIfChanged(ref _status, value); }

    public ReactiveCommand<Unit, Unit> ShowDependencyManager { get; }

    public Interaction<NugetManagerViewModel, Unit> ShowDependencyManagerInteraction { get; } = new();

    private void LoadScript()
    {
        Script = new FileSaver(ScriptPath).ReadScript(out var exception);
        Steps = Script?.Logic.AllChilds.ToList() ?? new List<AbstractStep>();
        Status = exception?.Message ?? string.Format(UIElements.MainWindow_Activities, ActivityManager.Activities.Count);
    }
}
