using System;
using System.Collections.Generic;
using System.Linq;
using Spine.Unity;
using UniRx;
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
    private SerialDisposable avatarBinding;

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
    /// Makes avatar the one this controller shows: the skeleton wears its items and skin colour
    /// now and again on every change of its items, until another avatar is bound.
    /// </summary>
    public void BindToAvatar(Avatar avatar, bool animateFlip, bool useStencil)
    {
        this.avatar = avatar;
        if (avatarBinding == null)
        {
            avatarBinding = new SerialDisposable().AddTo(this);
        }
        avatarBinding.Disposable = Observable.Merge(
                avatar.EquippedItems.ObserveAdd().Select(_ => Unit.Default),
                avatar.EquippedItems.ObserveReplace().Select(_ => Unit.Default),
                avatar.EquippedItems.ObserveRemove().Select(_ => Unit.Default),
                avatar.EquippedItems.ObserveReset())
            .StartWith(Unit.Default)
            .Subscribe(_ => dress(useStencil));
    }

    /// <summary>
    /// Puts a random item of every category on the avatar: any item that is not hidden when
    /// randomizeAll, else one tagged default. The outfit is EquippableItemData.EMPTY.
    /// </summary>
    public void RandomizeAvatar(bool randomizeAll)
    {
        foreach (EquippableItemType type in Enum.GetValues(typeof(EquippableItemType)))
        {
            // None and Jacket have no slots and no items.
            if (EquippableItemData.GetSlotNames(type).Length == 0)
            {
                continue;
            }
            EquippableItemData item = randomizeAll
                ? avatarAssetManager.RandomItem(type, avatar.gender)
                : avatarAssetManager.RandomDefaultItem(type, avatar.gender);
            if (item != null)
            {
                avatar.EquippedItems[type] = item.id;
            }
        }
    }

    /// <summary>
    /// Plays introAnimation once, then loopAnimation for ever; an empty name is left out.
    /// </summary>
    public void SetIntroAndLoopAnimations(string introAnimation, string loopAnimation)
    {
        bool intro = !string.IsNullOrEmpty(introAnimation);
        if (intro)
        {
            animationController.PlayClip(introAnimation, 1, 0f, true);
        }
        if (!string.IsNullOrEmpty(loopAnimation))
        {
            animationController.PlayClip(loopAnimation, int.MaxValue, 0f, !intro);
        }
    }

    public void StopAnimation()
    {
        skeletonAnimation.AnimationState.ClearTrack(AvatarAnimationController.TRACK);
    }

    /// <summary>
    /// A random one of the skeleton's activity clips ("Activity_..."); "Idle" when it has none.
    /// </summary>
    protected string GetRandomActivityClip()
    {
        List<string> clips = skeletonRenderer.Skeleton.Data.Animations
            .Select(a => a.Name)
            .Where(name => name.StartsWith("Activity_"))
            .ToList();
        return clips.Count == 0 ? "Idle" : clips[UnityEngine.Random.Range(0, clips.Count)];
    }

    /// <summary>
    /// The skeleton shows the equipped items the catalogue knows. With an outfit on, only the
    /// outfit and what goes with it are shown, the outfit first; an item that hides slots goes on
    /// after the items it hides.
    /// </summary>
    private void dress(bool useStencil)
    {
        SkeletonRenderer renderer = skeletonRenderer;
        Dictionary<string, EquippableItemData> items = avatarAssetManager.GetAllEquippableItemsFromAvatar(avatar);
        string outfit;
        bool wearsOutfit = avatar.EquippedItems.TryGetValue(EquippableItemType.Outfit, out outfit) && items.ContainsKey(outfit);
        avatarAssetManager.ClearAllSlotItems(renderer);
        foreach (EquippableItemData item in avatar.EquippedItems.Values
            .Where(items.ContainsKey)
            .Select(id => items[id])
            .Where(item => !wearsOutfit || item.id == outfit || avatarAssetManager.IsCompatibleWithOutfit(item.id, outfit, avatar))
            .OrderBy(item => item.type != EquippableItemType.Outfit)
            .ThenBy(item => item.disabledSlots.Length))
        {
            avatarAssetManager.Equip(renderer, item.id, avatar, useStencil, globalTint);
        }
        avatarAssetManager.SetSlotColors(renderer, avatar.skinColor, globalTint);
    }
}
