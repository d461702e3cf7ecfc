using System.Text.Json.Nodes;

namespace WebMessagingHost.Services;

/// <summary>
/// Catches a click on a page between the robot's eventCatchStart and eventCatchStop
/// </summary>
internal class EventCatchWatcher
{
    private const string FunctionPrefix = "eventCatch";
    private const string ClickEventType = "ClickElement";

    public bool IsWatch { get; set; }

    public bool IsCatch { get; set; }

    public string Message { get; set; } = null!;

    /// <summary>
    /// Keeps an extension's message that tells of a click
    /// </summary>
    public void HandleEventCatch(string jsonString)
    {
        try
        {
            if (JsonNode.Parse(jsonString)?["message"]?["eventType"]?.GetValue<string>() != ClickEventType)
            {
                return;
            }
        }
        catch
        {
            return;
        }

        Message = jsonString;
        IsCatch = true;
    }

    public void Reset()
    {
        IsWatch = false;
        IsCatch = false;
        Message = null!;
    }

    /// <summary>
    /// Reads the robot's request: "function" is eventCatchStart, eventCatchCheck or eventCatchStop
    /// </summary>
    public static EventCatchFunction GetEventCatchFunction(string jsonString)
    {
        var function = RequestFunction.Read(jsonString);
        return Enum.GetValues<EventCatchFunction>().FirstOrDefault(x =>
            x != EventCatchFunction.None && string.Equals(FunctionPrefix + x, function, StringComparison.OrdinalIgnoreCase));
    }
}
