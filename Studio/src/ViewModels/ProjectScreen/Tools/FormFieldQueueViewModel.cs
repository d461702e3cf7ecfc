/*
 * Holds the form model being edited, along with the step property, step and script it came from,
 * and exposes commands that change the model's field collection directly. New fields get a
 * numbered default name, and a field moves up one place per command.
 */
using BR.Master.FormModels;
using ReactiveUI;
using System.Reactive;
using VALVINOR.Logic;

namespace Studio.ViewModels.ProjectScreen.Tools;

/// <summary>
/// Edits the fields of a form in their order: add, remove, move up.
/// </summary>
public class FormFieldQueueViewModel : ReactiveObject
{
    public FormFieldQueueViewModel(StepPropertyValue stepPropertyValue, AbstractStep? step, ScriptDocument? scriptDocument, FormFieldModel model)
    {
        StepPropertyValue = stepPropertyValue;
        Step = step;
        ScriptDocument = scriptDocument;
        Model = model;
        // The number comes from the count before adding, so with two fields the new one is named
        // "Field3".
        AddCommand = ReactiveCommand.Create(() => Model.Fields.Add(new FormField { Name = $"Field{Model.Fields.Count + 1}" }));
        RemoveCommand = ReactiveCommand.Create<FormField>(field => Model.Fields.Remove(field));
        MoveUpCommand = ReactiveCommand.Create<FormField>(field =>
        {
            var index = Model.Fields.IndexOf(field);
            // Index 0 (already first) and -1 (field not in the list) both leave the order
            // unchanged.
            if (index > 0)
                Model.Fields.Move(index, index - 1);
        });
    }

    public StepPropertyValue StepPropertyValue { get; }

    public AbstractStep? Step { get; }

    public ScriptDocument? ScriptDocument { get; }

    public FormFieldModel Model { get; }

    public ReactiveCommand<Unit, Unit> AddCommand { get; }

    public ReactiveCommand<FormField, Unit> RemoveCommand { get; }

    public ReactiveCommand<FormField, Unit> MoveUpCommand { get; }
}
