namespace VALVINOR.Logic.Steps.Events;

using System;

/// <summary>
/// Шаг для перетаскивания в SpawedDragAdorner, содержит индекс старого расположения.
/// </summary>
public readonly struct ManipulatedStep
{
    /// <summary>
    /// Index and parent are captured at construction, so they keep the pre-drag location after the
    /// step moves.
    /// </summary>
    public ManipulatedStep(AbstractStep step)
    {
        Step = step ?? throw new ArgumentNullException(nameof(step));

        LocalIndex = step.Index;
        GlobalIndex = step.GlobalIndex;

        // Root maps to null, matching the parent IDs in FlowchartStepDragData.
        ParentStepID = step.Parent.IsRoot ? null : step.Parent.Id;
        ParentIsRoot = step.Parent.IsRoot;
    }

    public AbstractStep Step { get; }
    public int LocalIndex { get; }
    public int GlobalIndex { get; }

    /// <summary>
    /// <para>ID родительского шага.</para>
    /// <para>Null, если родитель является корневым элементом.</para>
    /// </summary>
    public string? ParentStepID { get; }

    /// <summary>
    /// Flag corresponding to whether it's parent object's root or not.
    /// </summary>
    public bool ParentIsRoot { get; }
}
