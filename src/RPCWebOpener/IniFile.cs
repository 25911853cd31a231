using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace RPCWebOpener
{
    /// <summary>
    /// An INI file in the CalvaBex folder of the common application data folder, read and written as Windows does:
    /// section and key names are case-insensitive, and writing keeps the rest of the file.
    /// </summary>
    public class IniFile
    {
        /// <summary>
        /// The lock is static, so every IniFile in this process shares it; it does not guard
        /// against other processes.
        /// </summary>
        private static readonly object _lockObject = new object();
        private readonly string path;
        /// <summary>
        /// UTF-8 without a byte order mark; IniFileForUnicode overrides this.
        /// </summary>
        protected virtual Encoding FileEncoding => new UTF8Encoding(false);

        public IniFile(string name)
        {
            // A relative name such as "RPCSettings.ini" lands in Log.DataFolder.
            path = Path.IsPathRooted(name) ? name : Path.Combine(Log.DataFolder, name);
        }

        public string Read(string key, string section)
        {
            lock (_lockObject)
            {
                List<string> lines = ReadLines();
                int index = FindKey(lines, key, section, out _);
                if (index < 0)
                {
                    // A missing file, section or key gives "", not null.
                    return string.Empty;
                }
                // The value is everything after the first '=': "a=b=c" reads as "b=c".
                string value = lines[index].Substring(lines[index].IndexOf('=') + 1).Trim();
                // Only a matching pair of quotes is stripped: "\"x\"" gives x, while a lone quote
                // character stays.
                if (value.Length > 1 && value[0] == value[value.Length - 1] && (value[0] == '"' || value[0] == '\''))
                {
                    value = value.Substring(1, value.Length - 2);
                }
                return value;
            }
        }

        public void Write(string key, string value, string section)
        {
            lock (_lockObject)
            {
                List<string> lines = ReadLines();
                string line = key + "=" + value;
                int sectionEnd;
                int index = FindKey(lines, key, section, out sectionEnd);
                if (index >= 0)
                {
                    // The whole line is replaced, so the key's old spelling and anything after the
                    // value are lost.
                    lines[index] = line;
                }
                else if (sectionEnd >= 0)
                {
                    // The entry goes after the section's last entry, ahead of any blank or comment
                    // lines that follow it.
                    lines.Insert(sectionEnd, line);
                }
                else
                {
                    lines.Add("[" + section + "]");
                    lines.Add(line);
                }
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                // Each write rewrites the whole file.
                File.WriteAllLines(path, lines, FileEncoding);
            }
        }

        private List<string> ReadLines()
        {
            return File.Exists(path) ? new List<string>(File.ReadAllLines(path, FileEncoding)) : new List<string>();
        }

        /// <summary>
        /// Gives the line of the key in the section, or -1; sectionEnd is the line after the section's last entry, or -1
        /// when the file has no such section.
        /// </summary>
        private static int FindKey(List<string> lines, string key, string section, out int sectionEnd)
        {
            sectionEnd = -1;
            bool inSection = false;
            for (int i = 0; i < lines.Count; i++)
            {
                string line = lines[i].Trim();
                if (line.StartsWith("[") && line.EndsWith("]"))
                {
                    // When a section name appears twice, both parts are searched, and sectionEnd
                    // ends up in the later one.
                    inSection = string.Equals(line.Substring(1, line.Length - 2).Trim(), section.Trim(), StringComparison.OrdinalIgnoreCase);
                    if (inSection)
                    {
                        sectionEnd = i + 1;
                    }
                }
                else if (inSection && line.Length > 0 && line[0] != ';')
                {
                    sectionEnd = i + 1;
                    int equals = line.IndexOf('=');
                    // equals > 0 passes over lines that start with '='; the first matching key
                    // wins.
                    if (equals > 0 && string.Equals(line.Substring(0, equals).Trim(), key.Trim(), StringComparison.OrdinalIgnoreCase))
                    {
                        return i;
                    }
                }
            }
            return -1;
        }
    }
}
