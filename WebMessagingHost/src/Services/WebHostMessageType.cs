/*
 * Message kinds, read and written in JSON as member names such as SendMessage rather than numbers.
 */
using System.Text.Json.Serialization;

namespace WebMessagingHost.Services;

[JsonConverter(typeof(JsonStringEnumConverter<WebHostMessageType>))]
public enum WebHostMessageType
{
    CreateInstance,
    SendMessage
}
