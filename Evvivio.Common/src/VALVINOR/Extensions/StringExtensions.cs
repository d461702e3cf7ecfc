/*
 * String helpers for case-insensitive search, regex and file-system name checks, file name
 * cleanup, a strict HTTPS root-address check, and null or empty tests.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Text.RegularExpressions;

namespace VALVINOR.Extensions;

public static class StringExtensions
{
    /// <summary>
    /// A null longString throws NullReferenceException; the default comparison ignores case under
    /// invariant culture rules.
    /// </summary>
    public static bool ContainsIgnoreCase(this string longString, string shortString, StringComparison comparison = StringComparison.InvariantCultureIgnoreCase)
        => longString.Contains(shortString, comparison);

    public static bool IsValidRegex([NotNullWhen(true)] this string pattern)
    {
        if (pattern.IsNullOrWhitespace())
            return false;
        try
        {
            // Matching against an empty string forces the pattern to be parsed, and a parse error
            // is an ArgumentException, giving false. Whitespace-only patterns are rejected
            // earlier, even though they are valid regexes.
            Regex.IsMatch("", pattern);
            return true;
        }
        catch (ArgumentException)
        {
            return false;
        }
    }

    public static bool IsValidFileSystemPath([NotNullWhen(true)] this string value)
        => value.IsNotNullNorWhitespace() && value.IndexOfAny(Path.GetInvalidPathChars()) == -1;

    public static bool IsValidFileSystemName([NotNullWhen(true)] this string value)
        => value.IsNotNullNorWhitespace() && value.IndexOfAny(Path.GetInvalidFileNameChars()) == -1;

    [return: NotNullIfNotNull(nameof(value))]
    public static string ReplaceInvalidFileNameChars(this string value, char? replacementChar, bool whitespaceToo = false)
    {
        // Null and empty input come back as they are.
        if (value.IsNullOrEmpty())
            return value;

        var invalidChars = Path.GetInvalidFileNameChars();
        var result = new List<char>(value.Length);
        foreach (var ch in value)
        {
            // Each invalid character is replaced, or dropped when replacementChar is null: with
            // '_' and whitespaceToo, "a/b c" becomes "a_b_c".
            var isInvalid = Array.IndexOf(invalidChars, ch) != -1 || (whitespaceToo && char.IsWhiteSpace(ch));
            if (!isInvalid)
                result.Add(ch);
            else if (replacementChar.HasValue)
                result.Add(replacementChar.Value);
        }
        return new string(result.ToArray());
    }

    public static bool IsValidMasterUrl([NotNullWhen(true)] this string url)
    {
        // Accepts only absolute, well-formed https addresses with nothing after the host and port
        // but an optional slash; any path, query or fragment fails.
        return Uri.TryCreate(url, UriKind.Absolute, out var uri)
            && uri.IsWellFormedOriginalString()
            && uri != null
            && uri.Scheme == "https"
            && uri.PathAndQuery == "/"
            && uri.Fragment.IsNullOrEmpty();
    }

    public static bool IsNotEmpty(this string text) => !text.IsEmpty();

    /// <summary>
    /// Unlike IsNullOrEmpty, a null string throws NullReferenceException here and in IsNotEmpty.
    /// </summary>
    public static bool IsEmpty(this string text) => text.Length == 0;

    public static bool NotNullOrEmpty([NotNullWhen(true)] this string text) => !text.IsNullOrEmpty();

    public static bool IsNullOrEmpty([NotNullWhen(false)] this string text) => string.IsNullOrEmpty(text);

    public static bool IsNotNullNorWhitespace([NotNullWhen(true)] this string text) => !text.IsNullOrWhitespace();

    public static bool IsNullOrWhitespace([NotNullWhen(false)] this string text) => string.IsNullOrWhiteSpace(text);
}
