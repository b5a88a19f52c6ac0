// Stand-in for the BepInEx mod loader (BepInEx.dll): a plugin's settings file,
// BepInEx/config/<GUID>.cfg, that a user edits between starts.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace BepInEx.Configuration
{
    public abstract class ConfigEntryBase
    {
        internal string section, key, description, defaultText;
        internal abstract string Text { get; }
    }

    public class ConfigEntry<T> : ConfigEntryBase
    {
        public T Value { get; set; }
        internal override string Text { get { return ConfigFile.Write(Value); } }
    }

    public class ConfigFile
    {
        readonly string path;
        // What the file held at the start, by "section/key": writing the file keeps none of the
        // entries not bound yet, so they are read from here.
        readonly Dictionary<string, string> found = new Dictionary<string, string>();
        readonly List<ConfigEntryBase> entries = new List<ConfigEntryBase>();

        public ConfigFile(string path)
        {
            this.path = path;
            if (!File.Exists(path)) return;
            string section = "";
            foreach (string raw in File.ReadAllLines(path))
            {
                string line = raw.Trim();
                int eq = line.IndexOf('=');
                if (line.StartsWith("[") && line.EndsWith("]")) section = line.Substring(1, line.Length - 2);
                else if (!line.StartsWith("#") && eq > 0) found[section + "/" + line.Substring(0, eq).Trim()] = line.Substring(eq + 1).Trim();
            }
        }

        // The value in the file where it is there and parses, else the default; then the file is
        // written with every entry bound so far.
        public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, string description)
        {
            ConfigEntry<T> e = new ConfigEntry<T>();
            e.section = section; e.key = key; e.description = description; e.defaultText = Write(defaultValue);
            e.Value = defaultValue;
            string text;
            if (found.TryGetValue(section + "/" + key, out text))
            {
                try { e.Value = (T)(typeof(T).IsEnum ? Enum.Parse(typeof(T), text, true) : Convert.ChangeType(text, typeof(T), CultureInfo.InvariantCulture)); }
                catch (Exception) { }
            }
            entries.Add(e);
            Save();
            return e;
        }

        internal static string Write(object v) { return Convert.ToString(v, CultureInfo.InvariantCulture); }

        void Save()
        {
            StringBuilder sb = new StringBuilder();
            List<string> sections = new List<string>();
            foreach (ConfigEntryBase e in entries) if (!sections.Contains(e.section)) sections.Add(e.section);
            foreach (string s in sections)
            {
                sb.Append("[").Append(s).Append("]\n\n");
                foreach (ConfigEntryBase e in entries)
                {
                    if (e.section != s) continue;
                    sb.Append("## ").Append(e.description).Append("\n# Default value: ").Append(e.defaultText).Append("\n");
                    sb.Append(e.key).Append(" = ").Append(e.Text).Append("\n\n");
                }
            }
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, sb.ToString());
        }
    }
}
