/*
 * A window whose close button shuts it once its markup has loaded.
 */
using Avalonia.Controls;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml;
using System;

namespace EVVIVIO.Recorder.Desktop;

public partial class ErrorMessageWindow : Window
{
    public ErrorMessageWindow()
    {
        InitializeComponent();

        // Must follow InitializeComponent, which loads the markup that supplies close.
        close.GetObservable(Button.ClickEvent).Subscribe(_ => Close());
    }
}
