/*
 * Turns message objects into JSON and back, keeping each object's concrete class.
 */
using Newtonsoft.Json;

namespace Cat.Desktop.SDK.Services;

public static class MessageSerializer
{
    /// <summary>
    /// TypeNameHandling.All writes a $type entry for each object, which Deserialize needs to
    /// rebuild the concrete BaseMessage subclass.
    /// </summary>
    public static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
    {
        TypeNameHandling = TypeNameHandling.All
    };

    public static string Serialize(BaseMessage message)
    {
        return JsonConvert.SerializeObject(message, Settings);
    }

    public static BaseMessage Deserialize(string json)
    {
        return JsonConvert.DeserializeObject<BaseMessage>(json, Settings);
    }
}
