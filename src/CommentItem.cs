using System;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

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

    [SerializeField]
    private Text CommentText;

    public void SetupComment(string comment)
    {
        CommentText.text = comment;
        Showing.Value = true;
    }

    /// <summary>
    /// Shows comment when show is set. One that waits for a tap ignores taps for blockingTime
    /// seconds and hides on the next one; any other hides after hideAfter seconds.
    /// </summary>
    public void SetupTutorialComment(string comment, bool show, bool waitForTap, float blockingTime, float hideAfter)
    {
        CommentText.text = comment;
        gameObject.SetActive(show);
        Showing.Value = show;
        if (!show)
        {
            return;
        }
        var hide = waitForTap
            ? Observable.Timer(TimeSpan.FromSeconds(blockingTime)).SelectMany(_ => Observable.EveryUpdate().Where(__ => Input.GetMouseButtonDown(0))).Take(1)
            : Observable.Timer(TimeSpan.FromSeconds(hideAfter));
        hide.Subscribe(_ =>
        {
            Showing.Value = false;
            gameObject.SetActive(false);
        }).AddTo(this);
    }

    /// <summary>
    /// A story line: hidden until delay seconds after the story reaches sc, then shown (and kept
    /// on screen); duration seconds later the story steps on, if it is still at sc.
    /// </summary>
    public void SetupStoryComment(StorySequence ss, StoryComment sc, float delay, float duration)
    {
        CommentText.text = sc.LocalizedComment;
        gameObject.SetActive(false);
        ss.Step.Where(step => step == sc)
            .Delay(TimeSpan.FromSeconds(delay))
            .Do(_ =>
            {
                gameObject.SetActive(true);
                Showing.Value = true;
            })
            .Delay(TimeSpan.FromSeconds(duration))
            .Where(_ => ss.Step.Value == sc)
            .Subscribe(_ => ss.NextState())
            .AddTo(this);
    }
}
