using ReactiveUI;
using System.Collections.Generic;
using System.Reactive;

namespace Studio.ViewModels.ProjectScreen.Tools.DependencyManager;

/// <summary>
/// The licences to accept before an install; IsConfirmed tells whether they were accepted.
/// </summary>
public class NugetLicenseConfirmViewModel : ReactiveObject
{
    public NugetLicenseConfirmViewModel()
    {
        Accept = ReactiveCommand.Create(() => { IsConfirmed = true; });
        Decline = ReactiveCommand.Create(() => { IsConfirmed = false; });
    }

    public List<NugetLicenseConfirmModel> LicenseConfirmModels { get; set; } = new();

    public bool IsConfirmed { get; private set; }

    public ReactiveCommand<Unit, Unit> Accept { get; }

    public ReactiveCommand<Unit, Unit> Decline { get; }
}
