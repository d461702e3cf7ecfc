namespace UI.Flowchart.Enums;

/// <summary>
/// What happened to an arrow end at the end of a drag.
/// </summary>
public enum ConnectionAction
{
    Attached,
    Detached
}
