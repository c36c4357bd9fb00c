// Stand-in for the Unity engine's PlayerPrefs: kept in AppContext.BaseDirectory/PlayerPrefs.txt,
// read on first use and written on every change (and by Save), so a second run of the program
// reads what the first stored. One key a line: kind (i, f or s), key and value, tab-separated,
// with backslash, tab, CR and LF escaped. A Get of another kind than was set gives the default.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        private static Dictionary<string, KeyValuePair<char, string>> data;
        private static readonly object sync = new object();

        private static string FilePath => Path.Combine(AppContext.BaseDirectory, "PlayerPrefs.txt");

        public static bool HasKey(string key) => Data().ContainsKey(key);

        public static int GetInt(string key) => GetInt(key, 0);
        public static int GetInt(string key, int defaultValue) => Get(key, 'i', out string v) ? int.Parse(v, CultureInfo.InvariantCulture) : defaultValue;
        public static void SetInt(string key, int value) => Set(key, 'i', value.ToString(CultureInfo.InvariantCulture));

        public static float GetFloat(string key) => GetFloat(key, 0f);
        public static float GetFloat(string key, float defaultValue) => Get(key, 'f', out string v) ? float.Parse(v, CultureInfo.InvariantCulture) : defaultValue;
        public static void SetFloat(string key, float value) => Set(key, 'f', value.ToString("R", CultureInfo.InvariantCulture));

        public static string GetString(string key) => GetString(key, "");
        public static string GetString(string key, string defaultValue) => Get(key, 's', out string v) ? v : defaultValue;
        public static void SetString(string key, string value) => Set(key, 's', value ?? "");

        public static void DeleteKey(string key)
        {
            if (Data().Remove(key))
            {
                Save();
            }
        }

        public static void DeleteAll()
        {
            Data().Clear();
            Save();
        }

        /// <summary>
        /// Unity keeps PlayerPrefs in the platform's own store, such as the registry on Windows,
        /// while this Save rewrites one whole text file.
        /// </summary>
        public static void Save()
        {
            lock (sync)
            {
                StringBuilder sb = new StringBuilder();
                foreach (KeyValuePair<string, KeyValuePair<char, string>> e in Data())
                {
                    sb.Append(e.Value.Key).Append('\t').Append(Escape(e.Key)).Append('\t').Append(Escape(e.Value.Value)).Append('\n');
                }
                File.WriteAllText(FilePath, sb.ToString());
            }
        }

        private static bool Get(string key, char kind, out string value)
        {
            bool found = Data().TryGetValue(key, out KeyValuePair<char, string> e) && e.Key == kind;
            value = found ? e.Value : null;
            return found;
        }

        private static void Set(string key, char kind, string value)
        {
            Data()[key] = new KeyValuePair<char, string>(kind, value);
            Save();
        }

        private static Dictionary<string, KeyValuePair<char, string>> Data()
        {
            if (data != null)
            {
                return data;
            }
            Dictionary<string, KeyValuePair<char, string>> d = new Dictionary<string, KeyValuePair<char, string>>();
            if (File.Exists(FilePath))
            {
                foreach (string line in File.ReadAllText(FilePath).Split('\n'))
                {
                    string[] parts = line.Split('\t');
                    if (parts.Length == 3 && parts[0].Length == 1)
                    {
                        d[Unescape(parts[1])] = new KeyValuePair<char, string>(parts[0][0], Unescape(parts[2]));
                    }
                }
            }
            return data = d;
        }

        private static string Escape(string s) => s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\r", "\\r").Replace("\n", "\\n");

        private static string Unescape(string s)
        {
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < s.Length; i++)
            {
                char c = s[i];
                if (c == '\\' && i + 1 < s.Length)
                {
                    c = s[++i];
                    c = c == 't' ? '\t' : c == 'r' ? '\r' : c == 'n' ? '\n' : c;
                }
                sb.Append(c);
            }
            return sb.ToString();
        }
    }
}
