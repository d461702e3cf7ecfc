using Avalonia.Controls;
using System;
using System.Collections.Generic;
using System.Reactive.Disposables;

namespace Studio.Extensions;

public static class WindowHierarchyExtensions
{
    /// <summary>
    /// Hides the window and every visible window that owns it. Disposing the result shows them
    /// again, owners first.
    /// </summary>
    public static IDisposable HideHierarchy(this Window window)
    {
        var hidden = new List<Window>();
        for (Window? current = window; current is not null; current = current.Owner as Window)
        {
            if (current.IsVisible)
            {
                current.Hide();
                hidden.Add(current);
            }
        }

        return Disposable.Create(() =>
        {
            for (var i = hidden.Count - 1; i >= 0; i--)
                hidden[i].Show();
        });
    }
}
