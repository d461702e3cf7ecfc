using ReactiveUI;

namespace EVVIVIO.Recorder.Mvvm.ViewModels;

/// <summary>
/// A view model that its view activates: WhenActivated blocks run while the view is shown.
/// </summary>
public abstract class ActivatableViewModel : ReactiveObject, IActivatableViewModel
{
    public ViewModelActivator Activator { get; } = new();
}
