using Avalonia.Controls;
using System;
using System.Collections.Generic;
using System.Reactive.Disposables;

namespace Studio.Extensions;

public static class WindowHierarchyExtensions
{
    /// <summary>
    /// Takes the window and every visible window that owns it out of the way by minimising them.
    /// They stay visible to Avalonia, which refuses a dialog (the region picker) with a hidden
    /// owner. Disposing the result restores their states, owners first.
    /// </summary>
    public static IDisposable HideHierarchy(this Window window)
    {
        var hidden = new List<(Window Window, WindowState State)>();
        for (Window? current = window; current is not null; current = current.Owner as Window)
        {
            if (current.IsVisible)
            {
                hidden.Add((current, current.WindowState));
                current.WindowState = WindowState.Minimized;
            }
        }

        return Disposable.Create(() =>
        {
            for (var i = hidden.Count - 1; i >= 0; i--)
                hidden[i].Window.WindowState = hidden[i].State;
        });
    }
}
