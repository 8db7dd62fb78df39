// Stand-in for the Unity engine (UnityEngine): Resources.Load from the folder that the start names
// (Engine.ResourcesPath). A TextAsset is a text file, a Texture2D a PNG (only its size is read), an AudioClip a WAV (its length),
// a ScriptableObject a JSON file of its public fields (a Texture2D there is the Resources path of
// its image); there are no prefabs (GameObject = null).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace UnityEngine
{
    public static class Resources
    {
        private static readonly string[] TextExtensions = { ".txt", ".xml", ".json", ".bytes", ".mo" };
        private static readonly JsonSerializerOptions JsonOptions = new JsonSerializerOptions { IncludeFields = true, Converters = { new TexturePath() } };
        private static readonly Dictionary<(string, Type), Object> loaded = new Dictionary<(string, Type), Object>();

        public static T Load<T>(string path) where T : Object
        {
            Object asset;
            if (!loaded.TryGetValue((path, typeof(T)), out asset) || asset == null)
            {
                asset = LoadAsset(path, typeof(T));
                loaded[(path, typeof(T))] = asset;
            }
            return (T)asset;
        }

        public static void UnloadUnusedAssets()
        {
        }

        internal static void Reset()
        {
            loaded.Clear();
        }

        private static Object LoadAsset(string path, Type type)
        {
            if (type == typeof(TextAsset))
            {
                string file = Find(path, TextExtensions);
                return file == null ? null : new TextAsset(File.ReadAllBytes(file)) { name = Path.GetFileNameWithoutExtension(file) };
            }
            if (type == typeof(Texture2D))
            {
                string file = Find(path, ".png");
                return file == null ? null : Texture2D.FromPng(File.ReadAllBytes(file), Path.GetFileNameWithoutExtension(file));
            }
            if (type == typeof(AudioClip))
            {
                // A WAV file: only its length is read (bytes of sound over bytes per second).
                string file = Find(path, ".wav");
                byte[] wav = file == null ? null : File.ReadAllBytes(file);
                return wav == null ? null : new AudioClip { name = Path.GetFileNameWithoutExtension(file), length = (wav.Length - 44) / (float)BitConverter.ToInt32(wav, 28) };
            }
            if (typeof(ScriptableObject).IsAssignableFrom(type))
            {
                string file = Find(path, ".json");
                return file == null ? null : ReadScriptableObject(File.ReadAllText(file), type, Path.GetFileNameWithoutExtension(file));
            }
            return null;
        }

        // The file named by the path without extension, with the first of the extensions that is there.
        private static string Find(string path, params string[] extensions)
        {
            if (Engine.ResourcesPath == null)
            {
                return null;
            }
            string basePath = Path.Combine(Engine.ResourcesPath, path.Replace('\\', '/'));
            return extensions.Select(extension => basePath + extension).FirstOrDefault(File.Exists);
        }

        private static Object ReadScriptableObject(string json, Type type, string name)
        {
            var asset = (ScriptableObject)Activator.CreateInstance(type, true);
            asset.name = name;
            using (JsonDocument document = JsonDocument.Parse(json))
            {
                foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public))
                {
                    JsonElement value;
                    if (document.RootElement.TryGetProperty(field.Name, out value))
                    {
                        field.SetValue(asset, value.Deserialize(field.FieldType, JsonOptions));
                    }
                }
            }
            return asset;
        }

        private sealed class TexturePath : JsonConverter<Texture2D>
        {
            public override Texture2D Read(ref Utf8JsonReader reader, Type type, JsonSerializerOptions options)
            {
                return Load<Texture2D>(reader.GetString());
            }

            public override void Write(Utf8JsonWriter writer, Texture2D value, JsonSerializerOptions options)
            {
                throw new NotSupportedException();
            }
        }
    }
}
