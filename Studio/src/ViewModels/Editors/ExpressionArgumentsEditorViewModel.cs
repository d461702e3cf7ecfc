using ReactiveUI;
using Studio.ViewModels.ProjectScreen;
using System;
using System.IO;
using System.Linq;
using System.Reactive;
using VALVINOR.Core;
using VALVINOR.Engine;
using VALVINOR.Logic;
using VALVINOR.Logic.Savers;

namespace Studio.ViewModels.Editors;

/// <summary>
/// Edits the arguments that a step passes to a script; Import brings in the parameters of the
/// script at ImportScriptFilePath.
/// </summary>
public class ExpressionArgumentsEditorViewModel : ArgumentListViewModel
{
    public ExpressionArgumentsEditorViewModel(ExpressionArguments arguments) : base(arguments)
    {
        ImportCommand = ReactiveCommand.Create(ImportParameters,
            this.WhenAnyValue(x => x.ImportScriptFilePath, path => !string.IsNullOrEmpty(path)));
    }

    public StepPropertyValue? StepPropertyValue { get; init; }

    public ScriptDocument? ScriptDocument { get; init; }

    public Context? Context { get; init; }

    private string? _importScriptFilePath;

    public string? ImportScriptFilePath
    {
        get => _importScriptFilePath;
        set => this.RaiseAndSetIfChanged(ref _importScriptFilePath, value);
    }

    public ReactiveCommand<Unit, Unit> ImportCommand { get; }

    /// <summary>
    /// Adds one argument per parameter of the script whose name is not an argument yet; the
    /// arguments already there keep their expressions.
    /// </summary>
    public void ImportParameters()
    {
        var path = ImportScriptFilePath!;
        var parameters = new FileSaver(path).ReadParametersFromFile(path);
        foreach (var parameter in parameters)
        {
            if (Arguments.Any(a => string.Equals(a.ArgumentName, parameter.Name, StringComparison.Ordinal)))
                continue;

            Arguments.Add(new ArgumentItem
            {
                ArgumentName = parameter.Name,
                Description = parameter.Description ?? string.Empty,
                Expression = parameter.DefaultValueExpression ?? string.Empty,
            });
        }
    }
}
