using Avalonia.Data.Converters;
using NuGet.Versioning;
using System;
using System.Globalization;

namespace Studio.Converters;

/// <summary>
/// A dependency's version range as NuGet prints it, e.g. " (>= 1.0.0)"; nothing for no range.
/// </summary>
public class VersionRangeToStringConverter : IValueConverter
{
    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
        => value is VersionRange range ? " " + range.PrettyPrint() : string.Empty;

    public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
        => throw new NotSupportedException();
}
