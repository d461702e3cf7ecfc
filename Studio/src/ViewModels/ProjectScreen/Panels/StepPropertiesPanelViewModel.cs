/*
 * Keeps the editor list in step with the selected step. Assigning Step raises its change and
 * rebuilds Editors, one StepPropertyValueEditorViewModel per property value, each sharing the
 * document and the selector provider.
 */
using ReactiveUI;
using Splat;
using Studio.Selectors;
using System.Collections.Generic;
using System.Linq;
using VALVINOR.Logic;

namespace Studio.ViewModels.ProjectScreen.Panels;

/// <summary>
/// The property editors of the selected step, one per property value.
/// </summary>
public class StepPropertiesPanelViewModel : ReactiveObject
{
    private AbstractStep? _step;
    private IReadOnlyList<StepPropertyValueEditorViewModel> _editors = [];

    public StepPropertiesPanelViewModel(ScriptDocument scriptDocument, IElementSelectorProvider? elementSelectorProvider = null)
    {
        ScriptDocument = scriptDocument;
        // Without an explicit provider the Splat locator is asked; it may return null, which is
        // then passed on to every editor.
        ElementSelectorProvider = elementSelectorProvider ?? Locator.Current.GetService<IElementSelectorProvider>();
    }

    public ScriptDocument ScriptDocument { get; }

    public IElementSelectorProvider? ElementSelectorProvider { get; }

    public AbstractStep? Step
    {
        get => _step;
        set
        {
            // Assigning the same step instance again returns early, so its editors are not
            // rebuilt.
            if (ReferenceEquals(_step, value))
                return;
            this.RaiseAndSetIfChanged(ref _step, value);
            // Null gives an empty list; any other step gets new editors, replacing the previous
            // ones.
            Editors = value is null
                ? []
                : value.PropertyValues.Select(v => new StepPropertyValueEditorViewModel(v, value, ScriptDocument, ElementSelectorProvider)).ToList();
        }
    }

    public IReadOnlyList<StepPropertyValueEditorViewModel> Editors
    {
        get => _editors;
        private set => this.RaiseAndSetIfChanged(ref _editors, value);
    }
}
