using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The game's one audio controller: screens and services queue audio events here, in order, and
/// each frame it plays them. Every event name has its own AudioSource; names ending in "Ambient"
/// are music and loop, one at a time, the others are sounds played once. A value event (SetValue)
/// keeps its value by name; the values "Music" and "Sounds" (0 or 1, from BaseData.MusicOn and
/// SoundsOn) mute the music and the sounds.
/// </summary>
public class AudioController : MonoBehaviour
{
    private static AudioController instance;

    /// <summary>
    /// Created on first use and kept across scene loads.
    /// </summary>
    public static AudioController Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new GameObject("AudioController").AddComponent<AudioController>();
                DontDestroyOnLoad(instance.gameObject);
            }
            return instance;
        }
    }

    /// <summary>
    /// Events waiting to be played, oldest first.
    /// </summary>
    public readonly Queue<AudioEvent> Queue = new Queue<AudioEvent>();

    public readonly Dictionary<string, float> Values = new Dictionary<string, float>();

    public readonly Dictionary<string, AudioSource> Sources = new Dictionary<string, AudioSource>();

    public void QueueEvent(AudioEvent evt)
    {
        Queue.Enqueue(evt);
    }

    void Update()
    {
        while (Queue.Count > 0)
        {
            play(Queue.Dequeue());
        }
    }

    private void play(AudioEvent evt)
    {
        if (evt.action == AUDIOEVENTACTION.SetValue)
        {
            Values[evt.eventName] = evt.value;
            foreach (AudioSource s in Sources.Values)
            {
                s.mute = muted(s.loop);
            }
            return;
        }
        AudioSource source;
        if (!Sources.TryGetValue(evt.eventName, out source))
        {
            source = gameObject.AddComponent<AudioSource>();
            source.clip = new AudioClip { name = evt.eventName };
            source.loop = evt.eventName.EndsWith("Ambient");
            source.mute = muted(source.loop);
            Sources[evt.eventName] = source;
        }
        if (evt.action == AUDIOEVENTACTION.Play)
        {
            foreach (AudioSource s in Sources.Values)
            {
                if (source.loop && s.loop)
                {
                    s.Stop();
                }
            }
            source.Play();
        }
        else
        {
            source.Stop();
        }
    }

    private bool muted(bool music)
    {
        float on;
        return Values.TryGetValue(music ? "Music" : "Sounds", out on) && on == 0f;
    }
}
