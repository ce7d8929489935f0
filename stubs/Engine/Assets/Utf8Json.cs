// Stand-in for the Utf8Json library (not served): UTF-8 JSON bytes through Newtonsoft.Json, public
// fields and read-write properties, the runtime type for Serialize<object>.
using System.Text;
using Newtonsoft.Json;

namespace Utf8Json
{
    public static class JsonSerializer
    {
        public static byte[] Serialize<T>(T value) => Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(value, UnityEngine.FieldsJson.Settings));
        public static T Deserialize<T>(byte[] bytes) => JsonConvert.DeserializeObject<T>(Encoding.UTF8.GetString(bytes), UnityEngine.FieldsJson.Settings);
    }
}
