namespace VALVINOR.Logic.Steps.Events;

using System.Collections.Generic;
using System.Numerics;
using VALVINOR.Core;

/// <summary>
/// Данные о перетаскивании шага внутри блок-схемы.
/// </summary>
public sealed class FlowchartStepDragData
{
    /// <summary>
    /// Every member starts at its default: zero indices and positions, null parents (meaning root)
    /// and null position maps.
    /// </summary>
    public FlowchartStepDragData() { }

    public AbstractStep? Step { get; set; }

    /// <summary>
    /// Индекс старого местоположения на той же неуровневой иерархии.
    /// </summary>
    public int OldLocalIndex { get; set; }

    /// <summary>
    /// Индекс нового местоположения на той же неуровневой иерархии, если он отличается от старого.
    /// </summary>
    public int NewLocalIndex { get; set; }

    /// <summary>
    /// Старый родитель, если он отличается от нового.
    /// Null, если родитель является корневым шагом.
    /// </summary>
    public string? OldParentStepID { get; set; }

    /// <summary>
    /// Новый родитель, если он отличается от старого.
    /// Null, если родитель является корневым шагом.
    /// </summary>
    public string? NewParentStepID { get; set; }
    public Vector2 OldPosition { get; set; }
    public Vector2 NewPosition { get; set; }
    public Dictionary<string, Vector2>? ChildStepsOldPositionMap { get; set; }
    public Dictionary<string, Vector2>? ChildStepsNewPositionMap { get; set; }

    /// <summary>
    /// Ordinal string comparison. Both null means both parents are root, which counts as unchanged.
    /// </summary>
    public bool IsParentChanged => OldParentStepID != NewParentStepID;
}
