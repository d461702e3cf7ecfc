using Avalonia;
using Avalonia.Controls;
using Avalonia.Media.Imaging;
using Avalonia.Platform;

namespace AnimatedImage.Avalonia;

/// <summary>
/// Gives an Image its picture from an avares:// address. Only the first frame is shown.
/// </summary>
public static class ImageBehavior
{
    public static readonly AttachedProperty<string?> AnimatedSourceProperty =
        AvaloniaProperty.RegisterAttached<Image, string?>("AnimatedSource", typeof(ImageBehavior));

    static ImageBehavior()
    {
        AnimatedSourceProperty.Changed.AddClassHandler<Image>((image, e) =>
        {
            var source = e.NewValue as string;
            image.Source = string.IsNullOrEmpty(source) ? null : new Bitmap(AssetLoader.Open(new Uri(source)));
        });
    }

    public static string? GetAnimatedSource(Image image) => image.GetValue(AnimatedSourceProperty);

    public static void SetAnimatedSource(Image image, string? value) => image.SetValue(AnimatedSourceProperty, value);
}
