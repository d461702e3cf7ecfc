/*
 * Splits user C# code into its body and the namespaces it imports. Parse runs two regexes over the
 * original text, one for tilde directives such as ~System.Linq; and one for using directives. It
 * returns the captured names together with the code stripped of those directives and trimmed.
 */
using System.Collections.Immutable;
using System.Text.RegularExpressions;

namespace VALVINOR.Engine;

internal static partial class UserCSharpCodeParser
{
    internal readonly record struct ParseResult(
        string TrimmedCSharpCode,
        ImmutableArray<string> ImportedNamespaces);

    // Matches: ~namespace;
    [GeneratedRegex(@"(?<=;|^)\s*~([^\s]+?);", RegexOptions.Multiline)]
    private static partial Regex GetImportedNamespacesRegex();

    // Matches: using A.B.C;
    [GeneratedRegex(@"using\s+(@?[a-z_A-Z]\w+(?:\.@?[a-z_A-Z]\w+)*);", RegexOptions.Multiline)]
    private static partial Regex GetUsingNamespacesRegex();

    internal static ParseResult Parse(string csharpCode)
    {
        ArgumentNullException.ThrowIfNull(csharpCode);

        return new ParseResult
        {
            TrimmedCSharpCode = TrimImportedNamespaces(csharpCode),
            ImportedNamespaces = GetImportedNamespaces(csharpCode)
        };
    }

    private static ImmutableArray<string> GetImportedNamespaces(string csharpCode)
    {
        // Tilde matches come first, then using matches, and duplicates are kept; the last group is
        // each regex's single capture, the namespace name.
        List<Match> matches = [.. GetImportedNamespacesRegex().Matches(csharpCode).Cast<Match>(), .. GetUsingNamespacesRegex().Matches(csharpCode).Cast<Match>()];

        if (matches.Count == 0)
        {
            return ImmutableArray<string>.Empty;
        }

        ImmutableArray<string>.Builder builder = ImmutableArray.CreateBuilder<string>(initialCapacity: matches.Count);

        foreach (var match in matches)
        {
            builder.Add(match.Groups[match.Groups.Count - 1].Value);
        }

        return builder.ToImmutable();
    }

    private static string TrimImportedNamespaces(string csharpCode)
    {
        // For "~System.Linq; var x = 1;" this pass leaves " var x = 1;", and the Trim after the
        // using pass gives "var x = 1;".
        string trimmedCode = GetImportedNamespacesRegex().Replace(csharpCode, string.Empty);
        trimmedCode = GetUsingNamespacesRegex().Replace(trimmedCode, string.Empty).Trim();

        return trimmedCode;
    }
}
