// Stand-in for the Plugin.Settings library: the settings store of the app, kept for real in a
// JSON file in the phone's app folder (Application.Context.FilesDir).
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Plugin.Settings.Abstractions;

namespace Plugin.Settings.Abstractions
{
    public interface ISettings
    {
        T GetValueOrDefault<T>(string key, T defaultValue);
        bool AddOrUpdateValue<T>(string key, T value);
    }
}

namespace Plugin.Settings
{
    public static class CrossSettings
    {
        static ISettings current;

        public static ISettings Current => current ?? (current = new JsonFileSettings());
    }

    class JsonFileSettings : ISettings
    {
        readonly object gate = new object();

        /// <summary>
        /// The library keeps settings in Android's shared preferences; this stub instead keeps them
        /// in settings.json under the app's files folder, and reads the whole file again on every
        /// get and every update.
        /// </summary>
        static string FilePath =>
            Path.Combine(Android.App.Application.Context.FilesDir.AbsolutePath, "settings.json");

        JObject Load()
        {
            var path = FilePath;
            return File.Exists(path) ? JObject.Parse(File.ReadAllText(path)) : new JObject();
        }

        public T GetValueOrDefault<T>(string key, T defaultValue)
        {
            lock (gate)
            {
                var token = Load()[key];
                return token == null ? defaultValue : token.ToObject<T>();
            }
        }

        public bool AddOrUpdateValue<T>(string key, T value)
        {
            lock (gate)
            {
                var all = Load();
                all[key] = value == null ? JValue.CreateNull() : JToken.FromObject(value);
                var path = FilePath;
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                // Written whole, then put in place, so a stop mid-write leaves the old file.
                var temp = path + ".tmp";
                File.WriteAllText(temp, all.ToString(Formatting.Indented));
                if (File.Exists(path))
                    File.Replace(temp, path, null);
                else
                    File.Move(temp, path);
                return true;
            }
        }
    }
}
