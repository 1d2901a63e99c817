using System;
using System.IO;
using System.Reflection;

namespace AirFleet.Ini
{
    /// <summary>
    /// Reads the settings file AirFleet.ini that lies beside the script's assembly.
    /// </summary>
    public static class INIHelper
    {
        /// <summary>
        /// The value under [section], key=, as the enum type of the default; the default when the
        /// file, the section, the key or a valid value is absent.
        /// </summary>
        public static T GetConfigSetting<T>(string section, string key, T defaultValue) where T : struct
        {
            string path = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "AirFleet.ini");
            if (!File.Exists(path))
                return defaultValue;

            string currentSection = null;
            foreach (string line in File.ReadAllLines(path))
            {
                string text = line.Trim();
                int equals = text.IndexOf('=');
                if (text.StartsWith("[") && text.EndsWith("]"))
                {
                    currentSection = text.Substring(1, text.Length - 2).Trim();
                }
                else if (equals > 0 && string.Equals(currentSection, section, StringComparison.OrdinalIgnoreCase) &&
                         string.Equals(text.Substring(0, equals).Trim(), key, StringComparison.OrdinalIgnoreCase))
                {
                    T value;
                    return Enum.TryParse(text.Substring(equals + 1), true, out value) ? value : defaultValue;
                }
            }
            return defaultValue;
        }
    }
}
