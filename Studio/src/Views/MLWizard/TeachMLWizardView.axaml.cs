/*
 * Sets the localized label of the read-columns button. While the view is active, it binds the file
 * path and delimiter both ways so that typing updates the view model, shows the columns and the
 * error one way, and wires the button to its command. All bindings are disposed on deactivation.
 */
using Avalonia.Controls;
using Avalonia.ReactiveUI;
using ReactiveUI;
using Studio.Localization;
using Studio.ViewModels.MLWizard.NewViewModels;
using System.Reactive.Disposables;

namespace Studio.Views.MLWizard;

public partial class TeachMLWizardView : ReactiveUserControl<TeachMLWizardViewModel>
{
    public TeachMLWizardView()
    {
        InitializeComponent();
        ReadColumnsButton.Content = UIElements.TeachMLWizard_ReadColumns;
        this.WhenActivated(d =>
        {
            this.Bind(ViewModel, vm => vm.TrainingDataFilePath, v => v.FilePathBox.Text).DisposeWith(d);
            this.Bind(ViewModel, vm => vm.Delimiter, v => v.DelimiterBox.Text).DisposeWith(d);
            this.OneWayBind(ViewModel, vm => vm.Columns, v => v.ColumnsList.ItemsSource).DisposeWith(d);
            this.OneWayBind(ViewModel, vm => vm.Error, v => v.ErrorText.Text).DisposeWith(d);
            this.BindCommand(ViewModel, vm => vm.ReadColumnsCommand, v => v.ReadColumnsButton).DisposeWith(d);
        });
    }
}
