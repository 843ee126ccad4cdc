using System.Dynamic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace CefAdapter
{
    /// <summary>
    /// The platform settings, loaded once from CefPlatform.json beside the adapter; null when there is no such file.
    /// </summary>
    public static class CefPlatform
    {
        public static ExpandoObject Config { get; } = LoadConfig();

        private static ExpandoObject LoadConfig()
        {
            string configPath = Path.Combine(Path.GetDirectoryName(typeof(CefPlatform).Assembly.Location), "CefPlatform.json");
            if (!File.Exists(configPath))
            {
                return null;
            }
            return JsonConvert.DeserializeObject<ExpandoObject>(File.ReadAllText(configPath), new ExpandoObjectConverter());
        }
    }
}
