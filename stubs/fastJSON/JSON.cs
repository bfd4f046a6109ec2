// Ersatz fuer fastJSON, das NuGet nicht anbietet: die zwei Aufrufe des Clients,
// weitergereicht an Newtonsoft.Json.
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace fastJSON
{
    public static class JSON
    {
        public static T ToObject<T>(string json)
        {
            return JsonConvert.DeserializeObject<T>(json);
        }

        public static string Beautify(string json)
        {
            return JToken.Parse(json).ToString(Formatting.Indented);
        }
    }
}
