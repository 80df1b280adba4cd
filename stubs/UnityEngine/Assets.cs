// Stand-in for the Unity engine (UnityEngine): assets as plain data (TextAsset, ScriptableObject,
// Texture, Sprite, Material, Shader, AudioClip) and Resources (text tables from the program's
// Resources folder; prefabs registered by the host).
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        readonly string content;
        public TextAsset() : this("") { }
        public TextAsset(string text) { content = text ?? ""; }
        public string text => content;
        public byte[] bytes => System.Text.Encoding.UTF8.GetBytes(content);
        public override string ToString() => content;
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
        public virtual int width { get; set; } = 256;
        public virtual int height { get; set; } = 256;
    }

    public class Texture2D : Texture
    {
        public Texture2D() { }
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
        public void Apply() { }
    }

    public class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; }
        public static RenderTexture active { get; set; }
        public bool Create() => true;
        public void Release() { }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; set; }
    }

    public class Shader : Object
    {
        public static Shader Find(string name) => new Shader { name = name };
    }

    public class Material : Object
    {
        readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
        readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();

        public Material() { }
        public Material(Shader shader) { this.shader = shader; }
        public Material(Material source)
        {
            name = source.name;
            shader = source.shader;
            foreach (var kv in source.colors) colors[kv.Key] = kv.Value;
            foreach (var kv in source.textures) textures[kv.Key] = kv.Value;
            foreach (var kv in source.floats) floats[kv.Key] = kv.Value;
        }

        public Shader shader { get; set; }
        public Texture mainTexture { get => GetTexture("_MainTex"); set => SetTexture("_MainTex", value); }
        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
        public void SetColor(string propertyName, Color value) => colors[propertyName] = value;
        public Color GetColor(string propertyName) => colors.TryGetValue(propertyName, out var c) ? c : Color.white;
        public void SetTexture(string propertyName, Texture value) => textures[propertyName] = value;
        public Texture GetTexture(string propertyName) => textures.TryGetValue(propertyName, out var t) ? t : null;
        public void SetFloat(string propertyName, float value) => floats[propertyName] = value;
        public float GetFloat(string propertyName) => floats.TryGetValue(propertyName, out var f) ? f : 0f;
        public bool HasProperty(string propertyName) =>
            colors.ContainsKey(propertyName) || textures.ContainsKey(propertyName) || floats.ContainsKey(propertyName);
    }

    public class AudioClip : Object
    {
        public float length { get; set; } = 1f;
    }

    public static class Resources
    {
        // TextAsset: Resources/<path>.tsv|.txt|.json next to the program; GameObject: the prefab that the
        // host registered, else a blank placeholder prefab named after the path (missing art).
        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;
        public static Object Load(string path) => Load(path, typeof(Object));

        public static Object Load(string path, Type type)
        {
            if (type == typeof(GameObject) || type == typeof(Object))
            {
                if (!EngineHost.prefabs.TryGetValue(path, out var prefab) || prefab == null)
                    EngineHost.prefabs[path] = prefab = EngineHost.NewPrefab(Path.GetFileName(path));
                return prefab;
            }
            if (type == typeof(TextAsset))
            {
                foreach (var ext in new[] { ".tsv", ".txt", ".json" })
                {
                    var file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ext);
                    if (File.Exists(file)) return new TextAsset(File.ReadAllText(file)) { name = Path.GetFileName(path) };
                }
                return null;
            }
            if (type == typeof(Sprite) || type == typeof(Texture) || type == typeof(Texture2D)
                || type == typeof(Material) || type == typeof(AudioClip))
            {
                var o = (Object)Activator.CreateInstance(type);
                o.name = Path.GetFileName(path);
                return o;
            }
            return null;
        }

        public static AsyncOperation UnloadUnusedAssets() => new AsyncOperation();
    }
}
