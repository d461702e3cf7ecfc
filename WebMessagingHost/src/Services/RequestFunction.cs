using System.Text.Json.Nodes;

namespace WebMessagingHost.Services;

internal static class RequestFunction
{
    /// <summary>
    /// The "function" field of a JSON request, or null where there is none
    /// </summary>
    public static string? Read(string jsonString)
    {
        try
        {
            return JsonNode.Parse(jsonString)?["function"]?.GetValue<string>();
        }
        catch
        {
            return null;
        }
    }
}
