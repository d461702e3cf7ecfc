/*
 * Gives null-tolerant read access to a JSON element, holding a missing element as null. The
 * indexer returns an empty wrapper instead of throwing, so lookups can be chained and absence
 * matters only at the final read. Get methods throw on a missing or wrong-kind element, while
 * TryGet methods return false.
 */
using System;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace Evvivio.Common.JsonServices;

public class JsonElementWrapper
{
    private readonly JsonElement? _element;
    public JsonElementWrapper(JsonElement? element)
    {
        _element = element;
    }

    /// <summary>
    /// On a missing element, _element!.Value throws InvalidOperationException; a present element of
    /// another kind throws from JsonElement.
    /// </summary>
    public int GetInt32() => _element!.Value.GetInt32();
    public long GetInt64() => _element!.Value.GetInt64();
    public string GetString() => _element!.Value.GetString();
    public bool GetBoolean() => _element!.Value.GetBoolean();
    public double GetDouble() => _element!.Value.GetDouble();
    public decimal GetDecimal() => _element!.Value.GetDecimal();
    public DateTime GetDateTime => _element!.Value.GetDateTime();

    public bool TryGetInt32(out int value)
    {
        value = 0;
        // The kind check comes first because JsonElement.TryGetInt32 throws for non-numbers
        // instead of returning false. A number that does not fit, such as 3.5 or 3000000000,
        // returns false with 0.
        if (_element is JsonElement element && _element.Value.ValueKind == JsonValueKind.Number)
        {
            return element.TryGetInt32(out value);
        }
        return false;
    }

    public bool TryGetDouble(out double value)
    {
        value = 0;
        if (_element is JsonElement element && _element.Value.ValueKind == JsonValueKind.Number)
        {
            return element.TryGetDouble(out value);
        }
        return false;
    }

    public bool TryGetInt64(out long value)
    {
        value = 0;
        if (_element is JsonElement element && _element.Value.ValueKind == JsonValueKind.Number)
        {
            return element.TryGetInt64(out value);
        }
        return false;
    }

    public bool TryGetDateTime(out DateTime value)
    {
        value = default;
        // Only JSON strings in the ISO 8601 form that JsonElement accepts succeed; any other kind
        // gives false.
        return _element is JsonElement element && element.ValueKind == JsonValueKind.String && element.TryGetDateTime(out value);
    }

    public bool TryGetDecimal(out decimal value)
    {
        value = default;
        if (_element is JsonElement element && _element.Value.ValueKind == JsonValueKind.Number)
        {
            return element.TryGetDecimal(out value);
        }
        return false;
    }

    public bool TryGetString(out string value)
    {
        value = null;
        try
        {
            if (_element is not JsonElement el)
            {
                return false;
            }

            // A JSON null returns true with a null value; numbers, objects and other kinds make
            // GetString throw, and the catch turns that into false.
            value = _element.Value.GetString();
            return true;
        }
        catch
        {
            return false;
        }
    }

    public bool TryGetBoolean(out bool value)
    {
        value = false;
        try
        {
            if (_element is not JsonElement el)
            {
                return false;
            }

            value = _element.Value.GetBoolean();
            return true;
        }
        catch
        {
            return false;
        }
    }

    public JsonElementWrapper this[string propertyName]
    {
        get
        {
            JsonElement element;
            if (_element is not JsonElement el)
            {
                return new JsonElementWrapper(null);
            }


            // A non-object element or an absent property gives an empty wrapper, so chained
            // lookups on missing data never throw.
            if (_element.Value.ValueKind == JsonValueKind.Object && _element.Value.TryGetProperty(propertyName, out element))
            {
                return new JsonElementWrapper(element);
            }
            else
            {
                return new JsonElementWrapper(null);
            }
        }
    }

    public override string ToString()
    {
        if (_element is not JsonElement el)
        {
            return string.Empty;
        }
        // Returns raw JSON, so a string element comes back with its quotes.
        return _element.Value.GetRawText();
    }
}
