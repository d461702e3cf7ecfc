/*
 * Null- and error-tolerant readers for JsonNode values: failed conversions become default or false
 * instead of exceptions.
 */
using System.Text.Json.Nodes;
using System.Text.Json;

namespace Evvivio.Common.JsonServices;

public static class JsonExtensions
{
    public static T GetValueOrDefault<T>(this JsonNode node)
    {
        try
        {
            // A node holding text that is read as int lands in the catch and yields 0; a null node
            // yields default without an attempt.
            return node != null ? node.GetValue<T>() : default;
        }
        catch
        {
            return default;
        }
    }

    public static bool TryGetValue<T>(this JsonNode node, out T result)
    {
        result = default;
        try
        {
            if (node is null)
            {
                return false;
            }
            result = node.GetValue<T>();
            return true;
        }
        catch
        {
            return false;
        }
    }

    public static bool HasValue(this JsonNode node)
    {
        return node != null;
    }

}
