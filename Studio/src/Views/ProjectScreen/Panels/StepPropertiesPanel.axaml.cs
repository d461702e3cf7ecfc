/*
 * Panel that lists an editor for each property of a step; the editors come from a view model built
 * over the script at ScriptPath. The two styled properties drive it. Each non-null ScriptPath
 * opens that script and replaces the view model, carrying over the current Step. Each later Step
 * change is passed to whatever view model exists. While active, the panel binds the editor list
 * and shows error interactions as message boxes.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.ReactiveUI;
using ReactiveUI;
using Splat;
using Studio.Interactions;
using Studio.Localization;
using Studio.ViewModels.ProjectScreen;
using Studio.ViewModels.ProjectScreen.Panels;
using System;
using System.IO.Abstractions;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using VALVINOR.Logic;

namespace Studio.Views.ProjectScreen.Panels;

/// <summary>
/// Shows an editor for each property of Step. The window that holds it shows the errors of
/// MessageInteractions.
/// </summary>
public partial class StepPropertiesPanel : ReactiveUserControl<StepPropertiesPanelViewModel>
{
    public static readonly StyledProperty<AbstractStep?> StepProperty =
        AvaloniaProperty.Register<StepPropertiesPanel, AbstractStep?>(nameof(Step));

    public static readonly StyledProperty<string?> ScriptPathProperty =
        AvaloniaProperty.Register<StepPropertiesPanel, string?>(nameof(ScriptPath));

    /// <summary>
    /// Runs once, before the type is first used. An IFileSystem registered earlier is kept; only a
    /// missing one is filled with the real file system.
    /// </summary>
    static StepPropertiesPanel()
    {
        // The training data editor reads files through the locator's file system.
        if (!Locator.CurrentMutable.HasRegistration(typeof(IFileSystem)))
            Locator.CurrentMutable.RegisterConstant<IFileSystem>(new FileSystem());
    }

    public StepPropertiesPanel()
    {
        InitializeComponent();
        // GetObservable emits the current value on subscribe and then each change. A null path
        // keeps the old view model rather than clearing it.
        this.GetObservable(ScriptPathProperty)
            .Where(path => path is not null)
            .Subscribe(path => ViewModel = new StepPropertiesPanelViewModel(ScriptDocument.Open(path!)) { Step = Step });
        this.GetObservable(StepProperty)
            .Subscribe(step =>
            {
                // A Step set before any view model exists is not lost, because the view model
                // created for the next path copies Step.
                if (ViewModel is not null)
                    ViewModel.Step = step;
            });

        this.WhenActivated(d =>
        {
            this.OneWayBind(ViewModel, vm => vm.Editors, v => v.EditorsList.ItemsSource).DisposeWith(d);
            // The handler is registered only while the panel is active and is removed with d. It
            // completes the interaction once the user dismisses the Ok box on the window that
            // holds this panel.
            MessageInteractions.Error.RegisterHandler(async context =>
            {
                await MessageBoxes.ShowAsync(this.GetWindow(), context.Input.Message, UIElements.MessageInteractions_Error_Title, MsBox.Avalonia.Enums.ButtonEnum.Ok, MsBox.Avalonia.Enums.Icon.Error);
                context.SetOutput(System.Reactive.Unit.Default);
            }).DisposeWith(d);
        });
    }

    public AbstractStep? Step
    {
        get => GetValue(StepProperty);
        set => SetValue(StepProperty, value);
    }

    /// <summary>
    /// The script whose steps are shown; its editors resolve paths against its project.
    /// </summary>
    public string? ScriptPath
    {
        get => GetValue(ScriptPathProperty);
        set => SetValue(ScriptPathProperty, value);
    }
}
