/*
 * Declares EmptyView's named control fields and fills them from the loaded markup.
 * InitializeComponent can load the XAML into this control, then looks up each control by its name
 * in the control's name scope. The constructor calls it first, so the fields are set before the
 * activation bindings use them.
 */
#pragma warning disable 1591
namespace EVVIVIO.Recorder.Desktop.Views.Scraper {
    using Avalonia;
    using Avalonia.Controls;
    using Avalonia.Controls.Metadata;
    using Avalonia.Controls.Presenters;
    using Avalonia.Controls.Primitives;
    using Avalonia.Data;
    using Avalonia.Input;
    using Avalonia.Interactivity;
    using Avalonia.Layout;
    using Avalonia.Markup.Xaml;
    using Avalonia.Markup.Xaml.MarkupExtensions;
    using Avalonia.Markup.Xaml.Styling;
    using Avalonia.Media;
    using Avalonia.Media.Immutable;
    using Avalonia.Styling;
    using ReactiveUI;
    using EVVIVIO.Recorder.Desktop.Localization;
    
    /// <summary>
    /// EmptyView
    /// </summary>
    public partial class EmptyView : Avalonia.ReactiveUI.ReactiveUserControl<EVVIVIO.Recorder.Mvvm.ViewModels.Scraper.EmptyViewModel> {
        
        internal Avalonia.Controls.RadioButton desktopRadioButton;
        
        /// <summary>
        /// The <see cref="info"/> TextBlock control.
        /// </summary>
        internal Avalonia.Controls.TextBlock info;
        
        /// <summary>
        /// The <see cref="startScrapping"/> Button control.
        /// </summary>
        internal Avalonia.Controls.Button startScrapping;
        
        /// <summary>
        /// Passing false skips loading, and each field stays null when there is no name scope
        /// because of the null-conditional lookup.
        /// </summary>
        public void InitializeComponent(bool loadXaml = true) {
            if (loadXaml) {
                global::Avalonia.Markup.Xaml.AvaloniaXamlLoader.Load(this);
            }
            desktopRadioButton = this.FindNameScope()?.Find<global::Avalonia.Controls.RadioButton>("desktopRadioButton");
            info = this.FindNameScope()?.Find<global::Avalonia.Controls.TextBlock>("info");
            startScrapping = this.FindNameScope()?.Find<global::Avalonia.Controls.Button>("startScrapping");
        }
    }
}
#pragma warning restore 1591
