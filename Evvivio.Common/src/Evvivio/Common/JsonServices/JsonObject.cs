/*
 * Parses a JSON string once and offers property lookup on its root; it owns the parsed document
 * and must be disposed.
 */
using System;
using System.Text.Json;

namespace Evvivio.Common.JsonServices;

public sealed class JsonObject : IDisposable
{
    private readonly JsonDocument _jsonDocument;

    public JsonObject(string json)
    {
        try
        {
            _jsonDocument = JsonDocument.Parse(json);
        }
        catch (Exception)
        {
            throw;
        }

    }

    public JsonElementWrapper this[string propertyName]
    {
        get
        {
            // TryGetProperty throws when the root is not an object; the wrappers returned read
            // from the document and fail once it is disposed.
            if (_jsonDocument.RootElement.TryGetProperty(propertyName, out JsonElement element))
            {
                return new JsonElementWrapper(element);
            }

            return new JsonElementWrapper(null);
        }
    }

    public override string ToString()
    {
        return _jsonDocument.RootElement.GetRawText();
    }

    public void Dispose() => _jsonDocument.Dispose();
}
