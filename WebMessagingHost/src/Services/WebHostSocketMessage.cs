namespace WebMessagingHost.Services;

/// <summary>
/// A message from a robot instance's connection
/// </summary>
public class WebHostSocketMessage
{
    public WebHostMessageType MessageType { get; set; }

    public string? InstanceId { get; set; }

    /// <summary>
    /// The request for the extension: UTF-8 JSON as base64
    /// </summary>
    public string? Data { get; set; }
}
