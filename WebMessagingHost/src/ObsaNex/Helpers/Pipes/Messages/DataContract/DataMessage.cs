using System.Runtime.Serialization;

namespace ObsaNex.Helpers.Pipes.Messages.DataContract;

/// <summary>
/// A message for a robot instance: PipeData is the JSON text it is sent
/// </summary>
[DataContract]
public class DataMessage
{
    public DataMessage(string jsonString)
    {
        PipeData = jsonString;
    }

    [DataMember]
    public object PipeData { get; set; }
}
