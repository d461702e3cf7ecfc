using Avalonia.Data.Converters;
using Avalonia.Media;
using System;
using System.Globalization;

namespace Studio.Converters;

/// <summary>
/// The background colour of a package row: a head row (a package of the project) is tinted.
/// </summary>
public class BrushColorConverter : IValueConverter
{
    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
        => value is true ? Color.Parse("#FFE6F4FF") : Colors.Transparent;

    public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
        => throw new NotSupportedException();
}
