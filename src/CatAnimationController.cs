/*
 * Plays looping Spine animations for a cat whose clip set depends on a profit level pushed by the
 * injected CatAdRunner. Each level change picks a random clip from that level's list. The Complete
 * handler counts down that clip's loops and picks a new random clip when the count reaches zero.
 * At or above the last configured level, this object is hidden and a separate rainbow cat object
 * is shown instead.
 */
using System;
using System.Collections.Generic;
using Spine;
using Spine.Unity;
using UnityEngine;
using UniRx;
using Random = UnityEngine.Random;
using Zenject;

[RequireComponent(typeof(SkeletonAnimation))]
public class CatAnimationController : MonoBehaviour
{

    [Inject]
    private CatAdRunner catRunner;

    [SerializeField]
    private List<CatLevelAnimations> catAnimations;

    [SerializeField]
    private GameObject rainbowCat;

    private SkeletonAnimation skeletonAnimation;

    private int catAnimationIndex;

    private int loopsToGo;

    void Start()
    {
        skeletonAnimation = GetComponent<SkeletonAnimation>();
        skeletonAnimation.state.Complete += delegate(TrackEntry _)
        {
            // A clip whose loops value is zero or less never starts a countdown, so it repeats
            // until the level changes.
            if (loopsToGo > 0)
            {
                loopsToGo--;
                if (loopsToGo == 0)
                {
                    TriggerCatAnimation();
                }
            }
        };

        catRunner.CatProfitLevel
            .Subscribe(SetCatLevel)
            .AddTo(this);
    }

    void SetCatLevel(int catLevel)
    {
        catAnimationIndex = catLevel;

        // With four entries, levels 3 and up show the rainbow cat, so the last entry's clips are
        // never played from here.
        if (catLevel >= catAnimations.Count - 1)
        {
            rainbowCat.SetActive(true);
            gameObject.SetActive(false);
        }
        else
        {
            rainbowCat.SetActive(false);
            gameObject.SetActive(true);
            TriggerCatAnimation();
        }
    }

    void TriggerCatAnimation()
    {
        // Guards the countdown path, which can run after the index has moved past the list.
        if (catAnimations.Count <= catAnimationIndex)
            return;

        CatLevelAnimations animations = catAnimations[catAnimationIndex];

        var max = animations.animations.Length;
        // The integer overload excludes the upper bound, so with three clips the index is 0, 1 or
        // 2.
        CatAnimation animation = animations.animations[Random.Range(0, max)];

        loopsToGo = animation.loops;
        skeletonAnimation.state.SetAnimation(0, animation.name, true);
    }
}

[Serializable]
public class CatLevelAnimations
{
    public CatAnimation[] animations;
}

[Serializable]
public class CatAnimation
{
    public string name;
    public int loops;
}
