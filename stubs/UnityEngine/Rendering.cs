// Stand-in for the Unity engine (UnityEngine): cameras, renderers, Animator, AnimationCurve,
// ParticleSystem and AudioSource as plain components that keep the values set on them.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        [SerializeField] float m_OrthographicSize = 5f;
        public float orthographicSize { get => m_OrthographicSize; set => m_OrthographicSize = value; }
        public RenderTexture targetTexture { get; set; }
        public void Render() { }

        // The first live, enabled camera.
        public static Camera main
        {
            get
            {
                foreach (var go in EngineHost.allObjects)
                    if (!go.destroyed && go.liveActive)
                        foreach (var c in go.components)
                            if (c is Camera cam && !cam.destroyed && cam.enabled) return cam;
                return null;
            }
        }
    }

    public class Renderer : Component
    {
        [SerializeField] bool m_Enabled = true;
        [SerializeField] int m_SortingOrder;
        [SerializeField] string m_SortingLayerName = "Default";
        [SerializeField] Material m_Material;
        public bool enabled { get => m_Enabled; set => m_Enabled = value; }
        public int sortingOrder { get => m_SortingOrder; set => m_SortingOrder = value; }
        public string sortingLayerName { get => m_SortingLayerName; set => m_SortingLayerName = value; }
        public Material material { get => m_Material ??= new Material(); set => m_Material = value; }
    }

    public class MeshRenderer : Renderer { }

    public class SpriteRenderer : Renderer
    {
        [SerializeField] Sprite m_Sprite;
        [SerializeField] Color m_Color = Color.white;
        public Sprite sprite { get => m_Sprite; set => m_Sprite = value; }
        public Color color { get => m_Color; set => m_Color = value; }
    }

    public class Animator : Behaviour
    {
        readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
        readonly HashSet<string> triggers = new HashSet<string>();
        public void SetTrigger(string name) => triggers.Add(name);
        public void ResetTrigger(string name) => triggers.Remove(name);
        internal bool IsTriggerSet(string name) => triggers.Contains(name);
        public void SetBool(string name, bool value) => parameters[name] = value;
        public bool GetBool(string name) => parameters.TryGetValue(name, out var v) && (bool)v;
        public void SetInteger(string name, int value) => parameters[name] = value;
        public int GetInteger(string name) => parameters.TryGetValue(name, out var v) ? (int)v : 0;
        public void SetFloat(string name, float value) => parameters[name] = value;
        public float GetFloat(string name) => parameters.TryGetValue(name, out var v) ? (float)v : 0f;
    }

    public struct Keyframe
    {
        public float time, value;
        public Keyframe(float time, float value) { this.time = time; this.value = value; }
    }

    // Evaluates linearly between keys (constant outside them).
    [Serializable]
    public class AnimationCurve
    {
        public Keyframe[] keys;
        public AnimationCurve(params Keyframe[] keys) { this.keys = keys ?? new Keyframe[0]; }
        public int length => keys.Length;
        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd) =>
            new AnimationCurve(new Keyframe(timeStart, valueStart), new Keyframe(timeEnd, valueEnd));
        public static AnimationCurve EaseInOut(float timeStart, float valueStart, float timeEnd, float valueEnd) =>
            Linear(timeStart, valueStart, timeEnd, valueEnd);
        public float Evaluate(float time)
        {
            if (keys.Length == 0) return 0f;
            if (time <= keys[0].time) return keys[0].value;
            for (int i = 1; i < keys.Length; i++)
            {
                var a = keys[i - 1];
                var b = keys[i];
                if (time <= b.time)
                    return b.time > a.time ? a.value + (b.value - a.value) * (time - a.time) / (b.time - a.time) : b.value;
            }
            return keys[keys.Length - 1].value;
        }
    }

    public enum ParticleSystemTriggerEventType { Inside, Outside, Enter, Exit }

    // Particles live in a list in memory: Emit adds them, Get/SetParticles read and write the list.
    public class ParticleSystem : Component
    {
        [SerializeField] float m_RateOverTime = 10f;
        [SerializeField] MinMaxCurve m_StartSpeed = 5f;
        [SerializeField] MinMaxCurve m_StartLifetime = 5f;
        [SerializeField] int m_MaxParticles = 1000;
        readonly List<Particle> particles = new List<Particle>();
        readonly List<Particle> entered = new List<Particle>();
        bool playing = true;

        public EmissionModule emission => new EmissionModule(this);
        public MainModule main => new MainModule(this);
        public int particleCount => particles.Count;
        public bool isPlaying => playing;
        public void Play() => playing = true;
        public void Stop() => playing = false;
        public void Pause() => playing = false;
        public void Clear() => particles.Clear();

        public void Emit(int count)
        {
            for (int i = 0; i < count && particles.Count < m_MaxParticles; i++)
                particles.Add(new Particle { position = transform.position, remainingLifetime = m_StartLifetime.constantMax, startLifetime = m_StartLifetime.constantMax });
        }

        public int GetParticles(Particle[] buffer)
        {
            int n = Math.Min(buffer.Length, particles.Count);
            particles.CopyTo(0, buffer, 0, n);
            return n;
        }

        // Particles with a negative remaining lifetime are gone.
        public void SetParticles(Particle[] buffer, int size)
        {
            particles.Clear();
            for (int i = 0; i < size; i++) if (buffer[i].remainingLifetime >= 0) particles.Add(buffer[i]);
        }

        public int GetTriggerParticles(ParticleSystemTriggerEventType type, List<Particle> list)
        {
            list.Clear();
            if (type == ParticleSystemTriggerEventType.Enter) list.AddRange(entered);
            return list.Count;
        }

        public void SetTriggerParticles(ParticleSystemTriggerEventType type, List<Particle> list)
        {
            if (type != ParticleSystemTriggerEventType.Enter) return;
            foreach (var p in list) if (p.remainingLifetime < 0) particles.Remove(particles.Find(q => q.position == p.position));
            entered.Clear();
        }

        public struct Particle
        {
            public Vector3 position { get; set; }
            public float remainingLifetime { get; set; }
            public float startLifetime { get; set; }
        }

        public struct MinMaxCurve
        {
            public float constantMin { get; set; }
            public float constantMax { get; set; }
            public float constant { get => constantMax; set { constantMin = constantMax = value; } }
            public MinMaxCurve(float constant) { constantMin = constantMax = constant; }
            public static implicit operator MinMaxCurve(float constant) => new MinMaxCurve(constant);
        }

        public struct EmissionModule
        {
            readonly ParticleSystem system;
            internal EmissionModule(ParticleSystem system) { this.system = system; }
            public MinMaxCurve rateOverTime { get => system.m_RateOverTime; set => system.m_RateOverTime = value.constantMax; }
            public bool enabled { get; set; }
        }

        public struct MainModule
        {
            readonly ParticleSystem system;
            internal MainModule(ParticleSystem system) { this.system = system; }
            public MinMaxCurve startSpeed { get => system.m_StartSpeed; set => system.m_StartSpeed = value; }
            public MinMaxCurve startLifetime { get => system.m_StartLifetime; set => system.m_StartLifetime = value; }
            public int maxParticles { get => system.m_MaxParticles; set => system.m_MaxParticles = value; }
        }
    }

    public class AudioSource : Behaviour
    {
        [SerializeField] AudioClip m_Clip;
        [SerializeField] float m_Volume = 1f;
        [SerializeField] bool m_Loop;
        [SerializeField] bool m_Mute;
        bool playing;
        public AudioClip clip { get => m_Clip; set => m_Clip = value; }
        public float volume { get => m_Volume; set => m_Volume = Mathf.Clamp01(value); }
        public bool loop { get => m_Loop; set => m_Loop = value; }
        public bool mute { get => m_Mute; set => m_Mute = value; }
        public bool isPlaying => playing;
        internal int playOneShotCount;
        public void Play() => playing = m_Clip != null;
        public void Stop() => playing = false;
        public void Pause() => playing = false;
        public void PlayOneShot(AudioClip clip) => playOneShotCount++;
        public void PlayOneShot(AudioClip clip, float volumeScale) => playOneShotCount++;
    }
}
