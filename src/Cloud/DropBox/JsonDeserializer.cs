using Newtonsoft.Json;

namespace MidaDor.Cloud.DropBox
{
    /// <summary>
    /// Turns a JSON reply into an object of the given type through Newtonsoft.Json. Keys match
    /// property names without regard to case, so "update" fills Update.
    /// </summary>
    public class JsonDeserializer
    {
        public T Deserialize<T>(string json)
        {
            return JsonConvert.DeserializeObject<T>(json);
        }
    }
}
