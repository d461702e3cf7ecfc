using Avalonia.Platform.Storage;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Studio.Helpers;

public static class FileDialogHelper
{
    /// <summary>
    /// Reads a filter text of name and pattern pairs, "Name|*.a;*.b|Other|*.c", into the picker's
    /// file types. Parentheses around the patterns or left open in a name are dropped, so
    /// "(*.txt;*.csv|*.txt;*.csv)" gives one type "*.txt;*.csv" with *.txt and *.csv. A name
    /// with no patterns after it, "All files", matches every file.
    /// </summary>
    public static IReadOnlyList<FilePickerFileType> ParseFilters(string filter)
    {
        var parts = filter.Split('|');
        var result = new List<FilePickerFileType>();
        for (var i = 0; i < parts.Length; i += 2)
        {
            var name = parts[i].Trim();
            if (name.Count(c => c == '(') != name.Count(c => c == ')'))
                name = name.Trim('(', ')');

            var patterns = (i + 1 < parts.Length ? parts[i + 1] : "*.*")
                .Split(';', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries)
                .Select(p => p.Trim('(', ')'))
                .Where(p => p.Length > 0)
                .ToList();

            result.Add(new FilePickerFileType(name) { Patterns = patterns });
        }
        return result;
    }
}
