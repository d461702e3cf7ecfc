using Avalonia.Data.Converters;
using Avalonia.Media.Imaging;
using System;
using System.Globalization;
using System.IO;
using System.IO.Compression;

namespace Studio.Converters;

/// <summary>
/// A package's icon from a local file, or from an entry of a local .nupkg (file:///x.nupkg#icon.png).
/// Remote icons and unreadable files give no picture.
/// </summary>
public class NugetIconBitmapConverter : IValueConverter
{
    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        if (value is not Uri { IsFile: true } uri)
            return null;
        try
        {
            var path = uri.LocalPath;
            var entry = Uri.UnescapeDataString(uri.Fragment.TrimStart('#'));
            if (entry.Length == 0)
                return File.Exists(path) ? new Bitmap(path) : null;

            using var zip = ZipFile.OpenRead(path);
            using var stream = zip.GetEntry(entry)?.Open();
            if (stream is null)
                return null;
            var memory = new MemoryStream();
            stream.CopyTo(memory);
            memory.Position = 0;
            return new Bitmap(memory);
        }
        catch
        {
            return null;
        }
    }

    public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
        => throw new NotSupportedException();
}
