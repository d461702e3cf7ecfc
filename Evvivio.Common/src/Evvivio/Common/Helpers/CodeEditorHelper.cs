using System;
using Evvivio.Common.FeatureFlags;

namespace Evvivio.Common.Helpers;

public static class CodeEditorHelper
{


    /// <summary>
    /// Converts the provided code into a C# expression wrapped within double quotes.
    /// </summary>
    /// <param name="code">The input code to be converted into an expression. Can be null.</param>
    /// <returns>A string representing the converted code into a C# expression, 
    /// where any internal double quotes are escaped.</returns>
    public static string TranslateCodeToExpression(string code)
    {
        // When EnableCSharpExpressiaonAsCode is on, blank code gives an empty expression instead
        // of @"".
        if (RpaFeatureManager.Default.IsEnabled(Features.EnableCSharpExpressiaonAsCode) && string.IsNullOrWhiteSpace(code)){
            return ""; 
        }
        // Verbatim literal: quotes are doubled, so say "hi" becomes @"say ""hi""". Null code gives
        // @"".
        return $"@\"{code?.Replace("\"", "\"\"")}\"";
    }
    
    
    
    /// <summary>
    /// Converts the provided string into a C# expression wrapped within double quotes. This gets a raw string, not a VisualBasic object
    /// </summary>
    /// <param name="code">The input string to be converted into an expression. Can be null.</param>
    /// <returns>A string representing the converted input into a C# expression, 
    /// where any internal double quotes are escaped.</returns>
    public static string TranslateStringToExpression(string code)
    {
        // No feature check here; blank or null input always gives @"".
        return $"@\"{code?.Replace("\"", "\"\"")}\"";
    }



    /// <summary>
    /// Undoes both verbatim (@"...") and regular ("...") literals; blank input gives "".
    /// </summary>
    public static string TranslateExpressionToCode(string expression)
    {
        if (string.IsNullOrWhiteSpace(expression))
        {
            return "";
        }
        string res = expression.Trim();
        bool isVerbatim = false;
        if (res[0] == '@')
        {
            isVerbatim = true;
            // TrimStart removes every leading '@', not just one.
            res = res.TrimStart('@');
        }

        // A lone quote is left for the end check below, which then empties it.
        if (res.StartsWith('"') && res.Length > 1)
        {
            res = res.Substring(1);
        }

        if (res.EndsWith('"'))
        {

            // Quotes are stripped independently, so an unbalanced quote on either side is still
            // removed.
            res = res.Length > 1 ? res.Substring(0, res.Length - 1) : "";
        }

        if (isVerbatim)
        {
            // Verbatim literal: "" collapses to ".
            res = res.Replace("\"\"", "\"");
        }
        else
        {
            // Regular literal: only \" and \\ are unescaped, so "a\\b" gives a\b while \n stays as
            // written.
            res = res.Replace("\\\"", "\"").Replace("\\\\", "\\");
        }
        return res;
    }

}
