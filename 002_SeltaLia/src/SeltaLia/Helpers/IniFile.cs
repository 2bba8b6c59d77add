using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace SeltaLia.Helpers
{
    /// <summary>
    /// A settings file of [Section] headers and Key=Value lines. Each write goes to the file at
    /// once and keeps the other sections and keys. Names match whatever their case.
    /// </summary>
    public class IniFile
    {
        readonly string m_path;

        public IniFile(string path)
        {
            m_path = path;
        }

        public void WriteValue(string section, string key, string value)
        {
            List<string> lines = File.Exists(m_path) ? new List<string>(File.ReadAllLines(m_path)) : new List<string>();
            int line = FindSection(lines, section);
            if (line < 0)
            {
                lines.Add("[" + section + "]");
                line = lines.Count;
            }
            for (; line < lines.Count && !lines[line].TrimStart().StartsWith("["); line++)
            {
                if (IsKey(lines[line], key))
                {
                    lines[line] = key + "=" + value;
                    File.WriteAllLines(m_path, lines.ToArray());
                    return;
                }
            }
            // A new key goes after the section's last line that isn't blank.
            while (line > 0 && lines[line - 1].Trim().Length == 0)
                line--;
            lines.Insert(line, key + "=" + value);
            File.WriteAllLines(m_path, lines.ToArray());
        }

        public void WriteValue(string section, string key, int value)
        {
            WriteValue(section, key, value.ToString(CultureInfo.InvariantCulture));
        }

        public void WriteValue(string section, string key, float value)
        {
            WriteValue(section, key, value.ToString(CultureInfo.InvariantCulture));
        }

        /// <summary>The key's text, or defaultValue when the file, the section or the key is missing.</summary>
        public string GetString(string section, string key, string defaultValue)
        {
            if (!File.Exists(m_path))
                return defaultValue;
            List<string> lines = new List<string>(File.ReadAllLines(m_path));
            int line = FindSection(lines, section);
            for (; line >= 0 && line < lines.Count && !lines[line].TrimStart().StartsWith("["); line++)
            {
                if (IsKey(lines[line], key))
                    return lines[line].Substring(lines[line].IndexOf('=') + 1).Trim();
            }
            return defaultValue;
        }

        /// <summary>The key's number, or defaultValue when it is missing or its text isn't a whole number.</summary>
        public int GetInt32(string section, string key, int defaultValue)
        {
            int value;
            return int.TryParse(GetString(section, key, null), NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : defaultValue;
        }

        public short GetInt16(string section, string key, short defaultValue)
        {
            short value;
            return short.TryParse(GetString(section, key, null), NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : defaultValue;
        }

        /// <summary>The index of the line after the section's header, or -1.</summary>
        static int FindSection(List<string> lines, string section)
        {
            int header = lines.FindIndex(line => string.Equals(line.Trim(), "[" + section + "]", StringComparison.OrdinalIgnoreCase));
            return header < 0 ? -1 : header + 1;
        }

        static bool IsKey(string line, string key)
        {
            int equals = line.IndexOf('=');
            return equals > 0 && string.Equals(line.Substring(0, equals).Trim(), key, StringComparison.OrdinalIgnoreCase);
        }
    }
}
