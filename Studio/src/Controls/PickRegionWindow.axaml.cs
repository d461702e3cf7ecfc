using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Media.Imaging;
using Avalonia.Platform;
using Images.Core;
using System;
using System.Runtime.InteropServices;

namespace Studio.Controls;

/// <summary>
/// Covers the screen; a drag with the left button picks a region and closes the window with true.
/// Escape closes it with false and no region.
/// </summary>
public partial class PickRegionWindow : Window
{
    private Point? _start;
    private PixelRect? _selection;

    public PickRegionWindow()
    {
        InitializeComponent();
        SelectionCanvas.PointerPressed += OnPointerPressed;
        SelectionCanvas.PointerMoved += OnPointerMoved;
        SelectionCanvas.PointerReleased += OnPointerReleased;
        KeyDown += (_, e) =>
        {
            if (e.Key == Key.Escape)
            {
                _selection = null;
                Close(false);
            }
        };
    }

    /// <summary>
    /// Shows a screenshot taken before the window opened, for windows that can't be see-through.
    /// </summary>
    public void SetBackgroundImage(Picture? picture)
    {
        if (picture is null)
        {
            BackgroundImage.Source = null;
            return;
        }

        var bitmap = new WriteableBitmap(new PixelSize(picture.Width, picture.Height), new Vector(96, 96), PixelFormat.Bgra8888, AlphaFormat.Premul);
        using (var buffer = bitmap.Lock())
        {
            for (var row = 0; row < picture.Height; row++)
                Marshal.Copy(picture.Pixels, row * picture.Width * 4, buffer.Address + row * buffer.RowBytes, picture.Width * 4);
        }
        BackgroundImage.Source = bitmap;
    }

    /// <summary>
    /// The picked region in screen pixels; false when the pick was cancelled or empty.
    /// </summary>
    public bool TryGetSelectedRegion(out PixelRect region)
    {
        region = _selection ?? default;
        return region.Width > 0 && region.Height > 0;
    }

    private void OnPointerPressed(object? sender, PointerPressedEventArgs e)
    {
        if (!e.GetCurrentPoint(SelectionCanvas).Properties.IsLeftButtonPressed)
            return;
        _start = e.GetPosition(SelectionCanvas);
        _selection = null;
        SelectionRectangle.IsVisible = true;
        ShowSelection(new Rect(_start.Value, _start.Value));
    }

    private void OnPointerMoved(object? sender, PointerEventArgs e)
    {
        if (_start is { } start)
            ShowSelection(new Rect(start, e.GetPosition(SelectionCanvas)).Normalize());
    }

    private void OnPointerReleased(object? sender, PointerReleasedEventArgs e)
    {
        if (_start is not { } start)
            return;
        _start = null;
        // Taken in screen pixels while the window is open: a closed window has no place on the screen.
        var selection = new Rect(start, e.GetPosition(SelectionCanvas)).Normalize();
        _selection = new PixelRect(SelectionCanvas.PointToScreen(selection.TopLeft), SelectionCanvas.PointToScreen(selection.BottomRight));
        Close(true);
    }

    private void ShowSelection(Rect rect)
    {
        Canvas.SetLeft(SelectionRectangle, rect.X);
        Canvas.SetTop(SelectionRectangle, rect.Y);
        SelectionRectangle.Width = rect.Width;
        SelectionRectangle.Height = rect.Height;
    }
}
