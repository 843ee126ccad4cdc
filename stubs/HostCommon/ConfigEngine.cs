// Stand-in for the host's ManagedConfigEngine: reads settings from the INI file ConfigEngine.ini beside this
// assembly, and is ready only when that file is there. No such file ships with the adapter.
using System;
using System.IO;

namespace ManagedConfigEngine
{
    public class ConfigEngine
    {
        public enum ConfigEngineStatus
        {
            kCONFIG_ENGINE_READY,
            kCONFIG_ENGINE_NOT_READY
        }

        private readonly string _iniPath = Path.Combine(Path.GetDirectoryName(typeof(ConfigEngine).Assembly.Location), "ConfigEngine.ini");

        public static ConfigEngine Instance { get; } = new ConfigEngine();

        public ConfigEngineStatus GetConfigEngineStatus()
        {
            return File.Exists(_iniPath) ? ConfigEngineStatus.kCONFIG_ENGINE_READY : ConfigEngineStatus.kCONFIG_ENGINE_NOT_READY;
        }

        /// <summary>
        /// The value of key in [section], or null when the file has none.
        /// </summary>
        public string GetValue(string section, string key)
        {
            string currentSection = null;
            foreach (string rawLine in File.ReadAllLines(_iniPath))
            {
                string line = rawLine.Trim();
                int separator = line.IndexOf('=');
                if (line.StartsWith("[") && line.EndsWith("]"))
                {
                    currentSection = line.Substring(1, line.Length - 2).Trim();
                }
                else if (separator > 0 && string.Equals(currentSection, section, StringComparison.OrdinalIgnoreCase)
                    && string.Equals(line.Substring(0, separator).Trim(), key, StringComparison.OrdinalIgnoreCase))
                {
                    return line.Substring(separator + 1).Trim();
                }
            }
            return null;
        }
    }
}
