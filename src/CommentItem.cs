using System;
using UniRx;
using UnityEngine;

/// <summary>
/// A comment bubble on the stream: a random viewer comment, a tutorial comment or a story line.
/// </summary>
public class CommentItem : MonoBehaviour
{
    /// <summary>
    /// True while the comment is on screen.
    /// </summary>
    [NonSerialized]
    public ReactiveProperty<bool> Showing = new ReactiveProperty<bool>(false);

    public void SetupComment(string comment)
    {
    }

    public void SetupTutorialComment(string comment, bool show, bool waitForTap, float blockingTime, float hideAfter)
    {
    }

    public void SetupStoryComment(StorySequence ss, StoryComment sc, float delay, float duration)
    {
    }
}
