using Spine;
using Spine.Unity;
using UnityEngine;
using Zenject;

/// <summary>
/// Base of the avatar components (player, boss, leaderboard, NPC): the avatar shown, its Spine
/// skeleton on the same GameObject, and the clips it plays.
/// </summary>
public abstract class AbstractAvatarController : MonoBehaviour
{
    [Inject]
    protected AvatarAssetManager avatarAssetManager;

    /// <summary>
    /// The avatar bound by BindToAvatar.
    /// </summary>
    public Avatar avatar;

    /// <summary>
    /// Tint over the avatar's colours; Color.clear for none.
    /// </summary>
    public Color globalTint = Color.clear;

    private SkeletonRenderer m_skeletonRenderer;
    private AvatarAnimationController m_animationController;

    protected SkeletonRenderer skeletonRenderer
    {
        get
        {
            if (m_skeletonRenderer == null)
            {
                m_skeletonRenderer = GetComponent<SkeletonRenderer>();
            }
            return m_skeletonRenderer;
        }
    }

    /// <summary>
    /// The skeleton renderer when it is a SkeletonAnimation, else null.
    /// </summary>
    protected SkeletonAnimation skeletonAnimation
    {
        get { return skeletonRenderer as SkeletonAnimation; }
    }

    protected AvatarAnimationController animationController
    {
        get
        {
            if (m_animationController == null)
            {
                m_animationController = new AvatarAnimationController(skeletonAnimation);
            }
            return m_animationController;
        }
    }

    public SkeletonRenderer GetRenderer()
    {
        return skeletonRenderer;
    }

    /// <summary>
    /// Makes avatar the one this controller shows.
    /// </summary>
    public void BindToAvatar(Avatar avatar, bool animateFlip, bool useStencil)
    {
        this.avatar = avatar;
    }

    public void RandomizeAvatar(bool randomizeAll)
    {
    }

    public void SetIntroAndLoopAnimations(string introAnimation, string loopAnimation)
    {
    }

    public void StopAnimation()
    {
    }

    /// <summary>
    /// The clip that plays now (empty for none), so the avatar keeps playing it.
    /// </summary>
    protected string GetRandomActivityClip()
    {
        SkeletonAnimation animation = skeletonAnimation;
        TrackEntry current = animation == null ? null : animation.AnimationState.GetCurrent(AvatarAnimationController.TRACK);
        return current == null ? string.Empty : current.Animation.Name;
    }
}
