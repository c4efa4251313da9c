// Stand-in for the engine's PlayerPrefs, kept in a plain text file: one "key<TAB>type<TAB>value"
// line each (type i = int, s = string; backslash escapes for tab, newline, backslash). The path is
// the UNITY_PLAYERPREFS environment variable, default "playerprefs.txt" in the working directory.
// The file is read on first use and read again whenever that path changes; every Set writes the
// file through, so a restart keeps the settings (Save writes it too).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        static Dictionary<string, object> values;
        static string loadedPath;

        static string CurrentPath
        {
            get
            {
                string p = Environment.GetEnvironmentVariable("UNITY_PLAYERPREFS");
                return Path.GetFullPath(string.IsNullOrEmpty(p) ? "playerprefs.txt" : p);
            }
        }

        static Dictionary<string, object> Values
        {
            get
            {
                string path = CurrentPath;
                if (values == null || path != loadedPath) Load(path);
                return values;
            }
        }

        static void Load(string path)
        {
            values = new Dictionary<string, object>();
            loadedPath = path;
            if (!File.Exists(path)) return;
            foreach (string line in File.ReadAllLines(path))
            {
                string[] parts = line.Split('\t');
                if (parts.Length != 3) continue;
                string key = Unescape(parts[0]);
                if (parts[1] == "i")
                {
                    int i;
                    if (int.TryParse(parts[2], NumberStyles.Integer, CultureInfo.InvariantCulture, out i)) values[key] = i;
                }
                else if (parts[1] == "s")
                    values[key] = Unescape(parts[2]);
            }
        }

        public static void Save()
        {
            Dictionary<string, object> all = Values;
            StringBuilder sb = new StringBuilder();
            foreach (KeyValuePair<string, object> kv in all)
            {
                sb.Append(Escape(kv.Key)).Append('\t');
                if (kv.Value is int) sb.Append("i\t").Append(((int)kv.Value).ToString(CultureInfo.InvariantCulture));
                else sb.Append("s\t").Append(Escape((string)kv.Value));
                sb.Append('\n');
            }
            string dir = Path.GetDirectoryName(loadedPath);
            if (!string.IsNullOrEmpty(dir)) Directory.CreateDirectory(dir);
            File.WriteAllText(loadedPath, sb.ToString());
        }

        public static int GetInt(string key) { return GetInt(key, 0); }

        public static int GetInt(string key, int defaultValue)
        {
            object v;
            return Values.TryGetValue(key, out v) && v is int ? (int)v : defaultValue;
        }

        /// <summary>
        /// Unity keeps a set value in memory and writes it to disk only on Save or when the
        /// application quits. This stub calls Save after each set, so every SetInt or SetString
        /// rewrites the whole file.
        /// </summary>
        public static void SetInt(string key, int value) { Values[key] = value; Save(); }

        public static string GetString(string key)
        {
            object v;
            return Values.TryGetValue(key, out v) && v is string ? (string)v : "";
        }

        public static void SetString(string key, string value) { Values[key] = value ?? ""; Save(); }

        public static bool HasKey(string key) { return Values.ContainsKey(key); }

        static string Escape(string s)
        {
            return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");
        }

        static string Unescape(string s)
        {
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < s.Length; i++)
            {
                char c = s[i];
                if (c == '\\' && i + 1 < s.Length)
                {
                    char n = s[++i];
                    sb.Append(n == 't' ? '\t' : n == 'n' ? '\n' : n == 'r' ? '\r' : n);
                }
                else sb.Append(c);
            }
            return sb.ToString();
        }
    }
}
