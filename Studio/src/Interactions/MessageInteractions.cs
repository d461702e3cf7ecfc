using ReactiveUI;
using System;
using System.Reactive;

namespace Studio.Interactions;

/// <summary>
/// Messages that any part of the studio can ask the main window to show.
/// </summary>
public static class MessageInteractions
{
    /// <summary>
    /// Shows the exception's message as an error.
    /// </summary>
    public static Interaction<Exception, Unit> Error { get; } = new();
}
