using System;
using Spine;
using Spine.Unity;
using UniRx;

/// <summary>
/// Plays an avatar's clips on track 0 of its SkeletonAnimation and reports each completed clip.
/// </summary>
public class AvatarAnimationController
{
    public const int TRACK = 0;

    private readonly SkeletonAnimation skeletonAnimation;
    private readonly Subject<TrackEntry> completedClips = new Subject<TrackEntry>();

    /// <summary>
    /// Each clip that reaches its end; a looping clip each time it passes its end.
    /// </summary>
    public IObservable<TrackEntry> CompletedClips
    {
        get { return completedClips; }
    }

    public AvatarAnimationController(SkeletonAnimation skeletonAnimation)
    {
        this.skeletonAnimation = skeletonAnimation;
        skeletonAnimation.AnimationState.Complete += entry => completedClips.OnNext(entry);
    }

    /// <summary>
    /// Plays clipName once (loops 1) or looping (loops above 1, int.MaxValue for ever), starting
    /// trackTime seconds in. overrideCurrent replaces the clip that plays now; otherwise the clip
    /// follows it when it completes.
    /// </summary>
    public TrackEntry PlayClip(string clipName, int loops, float trackTime, bool overrideCurrent)
    {
        AnimationState state = skeletonAnimation.AnimationState;
        bool loop = loops > 1;
        TrackEntry entry = overrideCurrent || state.GetCurrent(TRACK) == null
            ? state.SetAnimation(TRACK, clipName, loop)
            : state.AddAnimation(TRACK, clipName, loop, 0f);
        entry.TrackTime = trackTime;
        return entry;
    }
}
