/*
 * Wraps Json.NET to turn JSON text into an instance of T with default settings.
 */
using Newtonsoft.Json;

namespace DrasaRia.Common
{
    /// <summary>
    /// JSON 文本转对象
    /// </summary>
    public class JsonFile<T>
    {
        public T GetInstanceByStr(string json)
        {
            return JsonConvert.DeserializeObject<T>(json);
        }
    }
}
