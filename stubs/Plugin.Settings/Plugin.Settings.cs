// Stand-in for the unserved library Plugin.Settings (Xam.Plugins.Settings): only the members
// GardeLor calls, written from its callers. JsonFileSettings keeps the key/values in a JSON file
// (one object, written on every change); a non-null fileName argument selects the sibling file
// "<fileName>.json" in the same folder, like the plugin's named preference files.
#nullable enable annotations
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using System.Text.Json.Nodes;
using Plugin.Settings.Abstractions;

namespace Plugin.Settings
{
    public static class CrossSettings
    {
        private static ISettings? current;
        /// <summary>Defaults to JsonFileSettings on "settings.json" in the current directory.</summary>
        public static ISettings Current
        {
            // The default store is a file in the working directory, where the plugin uses the
            // platform's own preference store.
            get => current ??= new JsonFileSettings(Path.Combine(Directory.GetCurrentDirectory(), "settings.json"));
            // The setter lets a host or test swap the store, which the plugin's
            // CrossSettings.Current, having only a getter, does not allow.
            set => current = value;
        }
    }

    public class JsonFileSettings : ISettings
    {
        private readonly object gate = new();
        private readonly Dictionary<string, JsonObject> files = new(StringComparer.Ordinal);

        public JsonFileSettings(string filePath)
        {
            if (string.IsNullOrEmpty(filePath)) throw new ArgumentNullException(nameof(filePath));
            FilePath = Path.GetFullPath(filePath);
        }

        public string FilePath { get; }

        private string PathFor(string? fileName)
            => fileName == null ? FilePath : Path.Combine(Path.GetDirectoryName(FilePath) ?? ".", fileName + ".json");

        private JsonObject Load(string path)
        {
            if (files.TryGetValue(path, out var loaded)) return loaded;
            JsonObject data;
            if (File.Exists(path))
            {
                var text = File.ReadAllText(path);
                data = string.IsNullOrWhiteSpace(text) ? new JsonObject() : JsonNode.Parse(text) as JsonObject ?? new JsonObject();
            }
            else
            {
                data = new JsonObject();
            }
            files[path] = data;
            return data;
        }

        private static void Save(string path, JsonObject data)
        {
            var directory = Path.GetDirectoryName(path);
            if (!string.IsNullOrEmpty(directory)) Directory.CreateDirectory(directory);
            var temp = path + ".tmp";
            File.WriteAllText(temp, data.ToJsonString(new JsonSerializerOptions { WriteIndented = true }));
            File.Move(temp, path, true);
        }

        public T GetValueOrDefault<T>(string key, T defaultValue = default!, string? fileName = null)
        {
            if (key == null) throw new ArgumentNullException(nameof(key));
            lock (gate)
            {
                var node = Load(PathFor(fileName))[key];
                if (node == null) return defaultValue;
                try { return node.Deserialize<T>()!; }
                catch (Exception e) when (e is JsonException || e is FormatException || e is InvalidOperationException) { return defaultValue; }
            }
        }

        public string GetValueOrDefault(string key, string defaultValue, string? fileName = null) => GetValueOrDefault<string>(key, defaultValue, fileName);
        public Guid GetValueOrDefault(string key, Guid defaultValue, string? fileName = null) => GetValueOrDefault<Guid>(key, defaultValue, fileName);
        public bool GetValueOrDefault(string key, bool defaultValue, string? fileName = null) => GetValueOrDefault<bool>(key, defaultValue, fileName);
        public int GetValueOrDefault(string key, int defaultValue, string? fileName = null) => GetValueOrDefault<int>(key, defaultValue, fileName);

        public bool AddOrUpdateValue<T>(string key, T value, string? fileName = null)
        {
            if (key == null) throw new ArgumentNullException(nameof(key));
            lock (gate)
            {
                var path = PathFor(fileName);
                var data = Load(path);
                data[key] = JsonSerializer.SerializeToNode(value);
                Save(path, data);
                return true;
            }
        }

        public bool AddOrUpdateValue(string key, string value, string? fileName = null) => AddOrUpdateValue<string>(key, value, fileName);
        public bool AddOrUpdateValue(string key, Guid value, string? fileName = null) => AddOrUpdateValue<Guid>(key, value, fileName);
        public bool AddOrUpdateValue(string key, bool value, string? fileName = null) => AddOrUpdateValue<bool>(key, value, fileName);
        public bool AddOrUpdateValue(string key, int value, string? fileName = null) => AddOrUpdateValue<int>(key, value, fileName);

        public void Remove(string key, string? fileName = null)
        {
            if (key == null) throw new ArgumentNullException(nameof(key));
            lock (gate)
            {
                var path = PathFor(fileName);
                var data = Load(path);
                if (data.Remove(key)) Save(path, data);
            }
        }

        public bool Contains(string key, string? fileName = null)
        {
            if (key == null) throw new ArgumentNullException(nameof(key));
            lock (gate) return Load(PathFor(fileName)).ContainsKey(key);
        }

        /// <summary>Removes every key of the file.</summary>
        public void Clear(string? fileName = null)
        {
            lock (gate)
            {
                var path = PathFor(fileName);
                var data = Load(path);
                data.Clear();
                Save(path, data);
            }
        }
    }
}
