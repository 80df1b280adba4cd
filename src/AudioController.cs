using System.Collections.Generic;

/// <summary>
/// The game's one audio controller: screens and services queue audio events here, in order, for
/// the audio engine to play.
/// </summary>
public class AudioController
{
    private static AudioController instance;

    public static AudioController Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new AudioController();
            }
            return instance;
        }
    }

    /// <summary>
    /// Events waiting to be played, oldest first.
    /// </summary>
    public readonly Queue<AudioEvent> Queue = new Queue<AudioEvent>();

    public void QueueEvent(AudioEvent evt)
    {
        if (evt != null)
        {
            Queue.Enqueue(evt);
        }
    }
}
