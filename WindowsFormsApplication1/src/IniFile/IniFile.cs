using System;
using System.Collections.Generic;
using System.IO;

namespace IniFile
{
    /// <summary>
    /// Reads an ini file of [section] headers and key=value lines. Section and key names match
    /// ignoring case and surrounding spaces; a missing value reads as "". The path may use
    /// Windows separators.
    /// </summary>
    public class IniFile
    {
        private readonly Dictionary<string, string> values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        private readonly bool valid;

        public IniFile(string path)
        {
            path = path.Replace('\\', Path.DirectorySeparatorChar);
            if (!File.Exists(path))
                return;
            string section = "";
            foreach (string rawLine in File.ReadAllLines(path))
            {
                string line = rawLine.Trim();
                int equals = line.IndexOf('=');
                if (line.StartsWith("[") && line.EndsWith("]"))
                    section = line.Substring(1, line.Length - 2).Trim();
                else if (equals > 0 && !line.StartsWith(";"))
                    values[section + "\n" + line.Substring(0, equals).Trim()] = line.Substring(equals + 1).Trim();
            }
            valid = true;
        }

        public bool Valid()
        {
            return valid;
        }

        public string IniReadValue(string section, string key)
        {
            string value;
            return values.TryGetValue(section.Trim() + "\n" + key.Trim(), out value) ? value : "";
        }
    }
}
