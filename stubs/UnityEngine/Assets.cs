// Stand-in for the Unity engine (UnityEngine): assets as plain data (TextAsset, ScriptableObject,
// Texture, Material, AudioClip) and Resources (text tables from the program's Resources folder;
// prefabs registered by the host).
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        public TextAsset(string text) { this.text = text; }
        public string text { get; }
    }

    public class ScriptableObject : Object
    {
        public static ScriptableObject CreateInstance(Type type)
        {
            var o = (ScriptableObject)Activator.CreateInstance(type, true);
            o.name = "";
            return o;
        }
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));
    }

    public class Texture : Object
    {
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) { }
    }

    public class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth) { }
    }

    // Keeps the textures and colors set on it.
    public class Material : Object
    {
        readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();
        readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();

        public Material() { }
        public Material(Material source)
        {
            name = source.name;
            foreach (var kv in source.textures) textures[kv.Key] = kv.Value;
            foreach (var kv in source.colors) colors[kv.Key] = kv.Value;
        }

        public Texture mainTexture { get => textures.TryGetValue("_MainTex", out var t) ? t : null; set => SetTexture("_MainTex", value); }
        public void SetColor(string propertyName, Color value) => colors[propertyName] = value;
        public void SetTexture(string propertyName, Texture value) => textures[propertyName] = value;
    }

    public class AudioClip : Object
    {
    }

    public static class Resources
    {
        // TextAsset: Resources/<path>.tsv next to the program, or null; GameObject: the prefab that the
        // host registered, else a blank placeholder prefab named after the path (missing art).
        public static T Load<T>(string path) where T : Object
        {
            if (typeof(T) == typeof(TextAsset))
            {
                var file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".tsv");
                return File.Exists(file) ? new TextAsset(File.ReadAllText(file)) { name = Path.GetFileName(path) } as T : null;
            }
            if (!EngineHost.prefabs.TryGetValue(path, out var prefab) || prefab == null)
                EngineHost.prefabs[path] = prefab = EngineHost.NewPrefab(Path.GetFileName(path));
            return prefab as T;
        }

        public static void UnloadUnusedAssets() { }
    }
}
