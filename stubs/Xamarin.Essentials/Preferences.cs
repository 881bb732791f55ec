// Replacement of Xamarin.Essentials Preferences: values kept in a JSON file,
// $XDG_DATA_HOME (or ~/.local/share)/SELDENOR.Mobile.Vote/preferences.json, read and written on each call.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace Xamarin.Essentials
{
    public static class Preferences
    {
        static readonly object Gate = new object();

        static string FilePath => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData,
            Environment.SpecialFolderOption.Create), "SELDENOR.Mobile.Vote", "preferences.json");

        static Dictionary<string, string> Load()
        {
            var path = FilePath;
            return File.Exists(path)
                ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(path)) ?? new Dictionary<string, string>()
                : new Dictionary<string, string>();
        }

        static void Change(Action<Dictionary<string, string>> change)
        {
            lock (Gate)
            {
                var values = Load();
                change(values);
                Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
                File.WriteAllText(FilePath, JsonSerializer.Serialize(values));
            }
        }

        public static bool ContainsKey(string key)
        {
            lock (Gate) return Load().ContainsKey(key);
        }

        public static string Get(string key, string defaultValue)
        {
            lock (Gate) return Load().TryGetValue(key, out var value) && value != null ? value : defaultValue;
        }

        public static bool Get(string key, bool defaultValue) => bool.TryParse(Get(key, (string)null), out var value) ? value : defaultValue;

        /// <summary>A null value removes the key, as Essentials does.</summary>
        public static void Set(string key, string value) => Change(values => { if (value == null) values.Remove(key); else values[key] = value; });

        public static void Set(string key, bool value) => Set(key, value.ToString());

        public static void Remove(string key) => Change(values => values.Remove(key));

        public static void Clear() => Change(values => values.Clear());
    }
}
