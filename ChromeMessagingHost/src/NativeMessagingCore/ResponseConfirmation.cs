/*
 * Wraps received data with a fixed confirmation message and turns it into a JObject with message
 * and data keys.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ChromeMessagingHost.NativeMessagingCore;

internal class ResponseConfirmation
{
	[JsonProperty("message")]
	public string? Message { get; set; }

	[JsonProperty("data")]
	public JObject? Data { get; set; }

	public ResponseConfirmation(JObject? data)
	{
		Data = data;
		Message = "Confirmation of received data";
	}

	/// <summary>
	/// Round-trips through a JSON string so the JsonProperty names are applied.
	/// </summary>
	public JObject? GetJObject()
	{
		var json = JsonConvert.SerializeObject(this);
		return JsonConvert.DeserializeObject<JObject>(json);
	}
}
