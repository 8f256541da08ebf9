/*
 * Thin wrappers over Json.NET with default settings for reading and writing JSON files and
 * strings. Also provides a base class whose instances can serialize themselves.
 */
using System.IO;
using Newtonsoft.Json;

namespace com.telbeno.common.utils
{
    public class JsonUtils
    {
        public static T loadJson<T>(string path)
        {
            return JsonConvert.DeserializeObject<T>(File.ReadAllText(path));
        }
        
        public static void saveJson(string path, object value)
        {
            var json = JsonConvert.SerializeObject(value);
            // WriteAllText overwrites the file directly, with no temp-file swap as
            // FileUtils.writeBytes uses.
            File.WriteAllText(path, json);
        }
        
        public static string toJson(object data)
        {
            return JsonConvert.SerializeObject(data);
        }

        public static T fromJson<T>(string data)
        {
            return (T) JsonConvert.DeserializeObject(data, typeof(T));
        }        
    }

    public abstract class Jsonable
    {
        public string asJson()
        {
            // Serializes the runtime type of this, so fields declared in subclasses are included.
            return JsonConvert.SerializeObject(this);
        }
    }

   
}
