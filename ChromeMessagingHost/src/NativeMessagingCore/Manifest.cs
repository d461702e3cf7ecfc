using Newtonsoft.Json;

namespace ChromeMessagingHost.NativeMessagingCore;

/// <summary>
/// The native messaging manifest. One list fills both allowed_origins and allowed_extensions; each
/// serializer strips the name its browser does not read.
/// </summary>
internal class Manifest
{
	[JsonProperty("name")]
	public string Name { get; }

	[JsonProperty("description")]
	public string Description { get; }

	[JsonProperty("path")]
	public string Path { get; }

	[JsonProperty("type")]
	public string Type => "stdio";

	[JsonProperty("allowed_origins")]
	public string[] AllowedOrigins { get; }

	[JsonProperty("allowed_extensions")]
	public string[] AllowedExtensions { get; }

	public Manifest(string name, string description, string path, string[] allowed)
	{
		Name = name;
		Description = description;
		Path = path;
		AllowedOrigins = allowed;
		AllowedExtensions = allowed;
	}
}
