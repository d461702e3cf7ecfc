using ReactiveUI;
using System.Reactive;
using VALVINOR.Core;

namespace Studio.ViewModels.Editors;

/// <summary>
/// A list of arguments, each a name and an expression, edited in place.
/// </summary>
public abstract class ArgumentListViewModel : ReactiveObject
{
    protected ArgumentListViewModel(ExpressionArguments arguments)
    {
        Arguments = arguments;
        AddCommand = ReactiveCommand.Create(() => Arguments.Add(new ArgumentItem()));
        RemoveCommand = ReactiveCommand.Create<ArgumentItem>(item => Arguments.Remove(item));
    }

    public ExpressionArguments Arguments { get; }

    public ReactiveCommand<Unit, Unit> AddCommand { get; }

    public ReactiveCommand<ArgumentItem, Unit> RemoveCommand { get; }
}
