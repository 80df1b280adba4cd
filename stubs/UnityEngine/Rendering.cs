// Stand-in for the Unity engine (UnityEngine): cameras, renderers, Animator, AnimationCurve,
// ParticleSystem and AudioSource as plain components that keep the values set on them.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float orthographicSize { get; set; }

        // The first live, enabled camera.
        public static Camera main
        {
            get
            {
                // Unlike Unity, which picks an enabled camera tagged MainCamera, this stub does
                // not check the tag: the first enabled camera on a live object wins.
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
        public bool enabled { get; set; } = true;
        public int sortingOrder { get; set; }
        public string sortingLayerName { get; set; }
    }

    public class MeshRenderer : Renderer { }

    public class SpriteRenderer : Renderer { }

    public class Animator : Behaviour
    {
        /// <summary>
        /// Does nothing: no animator state or trigger is kept.
        /// </summary>
        public void SetTrigger(string name) { }
    }

    // Evaluates linearly between its two keys (constant outside them).
    public class AnimationCurve
    {
        float t0, v0, t1, v1;
        public static AnimationCurve EaseInOut(float timeStart, float valueStart, float timeEnd, float valueEnd) =>
            new AnimationCurve { t0 = timeStart, v0 = valueStart, t1 = timeEnd, v1 = valueEnd };
        public float Evaluate(float time) =>
            time <= t0 ? v0 : time >= t1 ? v1 : v0 + (v1 - v0) * (time - t0) / (t1 - t0);
    }

    public enum ParticleSystemTriggerEventType { Enter }

    // Particles live in a list in memory: Emit adds them, Get/SetParticles read and write the list.
    // No trigger collider here: nothing ever enters a trigger.
    public class ParticleSystem : Component
    {
        const int MaxParticles = 1000;
        readonly List<Particle> particles = new List<Particle>();

        MinMaxCurve rateOverTime, startSpeed;
        public EmissionModule emission => new EmissionModule { system = this };
        public MainModule main => new MainModule { system = this };

        public void Emit(int count)
        {
            // Each new particle starts at the system's position with 5 seconds of lifetime.
            // startSpeed and rateOverTime are stored but never used, and particles do not move or
            // age on their own.
            for (int i = 0; i < count && particles.Count < MaxParticles; i++)
                particles.Add(new Particle { position = transform.position, remainingLifetime = 5f });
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
            return 0;
        }

        public void SetTriggerParticles(ParticleSystemTriggerEventType type, List<Particle> list) { }

        public struct Particle
        {
            public Vector3 position { get; set; }
            public float remainingLifetime { get; set; }
        }

        public struct MinMaxCurve
        {
            public float constantMin { get; set; }
            public float constantMax { get; set; }
            public static implicit operator MinMaxCurve(float constant) => new MinMaxCurve { constantMin = constant, constantMax = constant };
        }

        public struct EmissionModule
        {
            internal ParticleSystem system;
            public MinMaxCurve rateOverTime { get => system.rateOverTime; set => system.rateOverTime = value; }
        }

        public struct MainModule
        {
            internal ParticleSystem system;
            public MinMaxCurve startSpeed { get => system.startSpeed; set => system.startSpeed = value; }
            public int maxParticles => MaxParticles;
        }
    }

    public class AudioSource : Behaviour
    {
        [SerializeField] AudioClip m_Clip;
        [SerializeField] bool m_Loop;
        [SerializeField] bool m_Mute;
        bool playing;
        public AudioClip clip { set => m_Clip = value; }
        public bool loop { get => m_Loop; set => m_Loop = value; }
        public bool mute { get => m_Mute; set => m_Mute = value; }
        public bool isPlaying => playing;
        public void Play() => playing = m_Clip != null;
        public void Stop() => playing = false;
    }
}
