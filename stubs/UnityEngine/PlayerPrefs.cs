// Stand-in for Unity's PlayerPrefs: values kept in memory and in a file under Application.persistentDataPath.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        static Dictionary<string, string> s_values;

        static PlayerPrefs() { Engine.Resetting += () => s_values = null; }

        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "playerprefs.txt"); } }

        // One "type key=value" a line, with the key and value escaped so that any text survives.
        static Dictionary<string, string> Values
        {
            get
            {
                if (s_values != null) return s_values;
                s_values = new Dictionary<string, string>();
                if (File.Exists(FilePath))
                    foreach (string line in File.ReadAllLines(FilePath))
                    {
                        int eq = line.IndexOf('=');
                        if (eq > 0) s_values[Unescape(line.Substring(0, eq))] = Unescape(line.Substring(eq + 1));
                    }
                return s_values;
            }
        }

        static string Escape(string s) { return s.Replace("\\", "\\\\").Replace("\n", "\\n").Replace("=", "\\e"); }
        static string Unescape(string s) { return s.Replace("\\e", "=").Replace("\\n", "\n").Replace("\\\\", "\\"); }

        /// <summary>
        /// Every Set, DeleteKey and DeleteAll writes the file at once in this stub, unlike Unity,
        /// which writes on Save or when the application quits.
        /// </summary>
        static void Put(string key, string value) { Values[key] = value; Save(); }

        public static void SetInt(string key, int value) { Put(key, "i" + value.ToString(CultureInfo.InvariantCulture)); }
        public static void SetFloat(string key, float value) { Put(key, "f" + value.ToString("R", CultureInfo.InvariantCulture)); }
        public static void SetString(string key, string value) { Put(key, "s" + value); }

        public static int GetInt(string key, int defaultValue = 0)
        {
            string v;
            return Values.TryGetValue(key, out v) && v[0] == 'i' ? int.Parse(v.Substring(1), CultureInfo.InvariantCulture) : defaultValue;
        }

        public static float GetFloat(string key, float defaultValue = 0f)
        {
            string v;
            return Values.TryGetValue(key, out v) && v[0] == 'f' ? float.Parse(v.Substring(1), CultureInfo.InvariantCulture) : defaultValue;
        }

        public static string GetString(string key, string defaultValue = "")
        {
            string v;
            return Values.TryGetValue(key, out v) && v[0] == 's' ? v.Substring(1) : defaultValue;
        }

        public static bool HasKey(string key) { return Values.ContainsKey(key); }
        public static void DeleteKey(string key) { if (Values.Remove(key)) Save(); }
        public static void DeleteAll() { Values.Clear(); Save(); }

        public static void Save()
        {
            File.WriteAllLines(FilePath, Values.Select(p => Escape(p.Key) + "=" + Escape(p.Value)));
        }
    }
}
