using Studio.ViewModels.ProjectScreen;
using VALVINOR.Collections;
using VALVINOR.Engine;
using VALVINOR.Logic;

namespace Studio.ViewModels.Editors;

/// <summary>
/// Edits the keys and value expressions of a dictionary.
/// </summary>
public class DictionaryCreatorViewModel(DictionarySettings settings) : ArgumentListViewModel(settings.ArgumentsToCompile)
{
    public AbstractStep? Step { get; init; }

    public StepPropertyValue? StepPropertyValue { get; init; }

    public ScriptDocument? ScriptDocument { get; init; }

    public Context? ScriptContext { get; init; }
}
