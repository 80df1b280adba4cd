/*
 * Turns the tags on equipped clothes into star counts, and star counts into like-boost
 * multipliers. Initialize builds the chain: each change of equipped tags, and each later change of
 * streaming theme, recomputes a list of ClothStars. Normal stars and location bonus stars are
 * summed separately and together, and each sum becomes a multiplier pushed into the public
 * properties. Location bonus stars count only when their type name contains the current streaming
 * theme. The multiplier properties stay at 1 until Initialize has run.
 */
using System;
using System.Collections.Generic;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using Zenject;
using System.Linq;

public class ClothStarsService : IInitializable {

    [Inject]
    GameService game;
    [Inject(Id="Root")]
    public GameObject root;

    public ReactiveProperty<float> NormalLikeboostMultiplier = new ReactiveProperty<float>(1);
    public ReactiveProperty<float> LocationLikeboostMultiplier = new ReactiveProperty<float>(1);
    public ReactiveProperty<float> TotalLikeboostMultiplier = new ReactiveProperty<float>(1);

    ReactiveProperty<List<ClothStars>> clothStarStatus = Observable.Never<List<ClothStars>>()
        .ToReactiveProperty<List<ClothStars>>();
    IObservable<int> normalStarStatus;
    IObservable<int> locationStarStatus;
    IObservable<int> totalStarStatus;

    const int MAX_LOCATIONS_STARS = 5;
    const int MAX_NORMAL_STARS = 5;
    const int CLOTH_CATEGORIES_AMOUNT_FOR_NORMAL_STARS = 5;
    /// <summary>
    /// (5 + 5) * 5 = 50, the star total that yields the full configured bonus.
    /// </summary>
    int maxStarAmount = (MAX_NORMAL_STARS + MAX_LOCATIONS_STARS) * CLOTH_CATEGORIES_AMOUNT_FOR_NORMAL_STARS;

    public void Initialize() {
        // Theme changes skip their current value, so only later changes re-read
        // EquippedTags.Value; without the merge, a theme change would leave location stars stale.
        clothStarStatus =
            game.EquippedTags //dict<et:<tag>>
            .Select(et => et.Values.ToList())
            .Merge(game.Player.StreamingTheme
            .Skip(1).Select(_=>game.EquippedTags.Value.Values.ToList()))
            .Select(equippedList => calculateClothesStarStatus(equippedList))
            .ToReactiveProperty();

        // Only the plain Stars type counts here; other non-bonus types sit in the list but add to
        // neither sum.
        normalStarStatus = clothStarStatus.Select(items =>
            items
            .Where(itm => itm.Type == ClothStarsType.Stars)
            .Select(itm => itm.Amount)
            .Aggregate(0, (a, b) => a + b));

        locationStarStatus = clothStarStatus.Select(items =>
            items
            .Where(itm => itm.isBonusStar())
            .Select(itm => itm.Amount)
            .Aggregate(0, (a, b) => a + b));

        // Emits only after both sums have emitted, then again on each change of either one.
        totalStarStatus = normalStarStatus.CombineLatest(locationStarStatus, (a, b) => a + b);

        normalStarStatus.Subscribe(nss => {
            NormalLikeboostMultiplier.Value = StarsToLikeBonus(nss);
        }).AddTo(root);
        locationStarStatus.Subscribe(lss => {
            LocationLikeboostMultiplier.Value = StarsToLikeBonus(lss);
        }).AddTo(root);
        totalStarStatus.Subscribe(tss => {
            TotalLikeboostMultiplier.Value = StarsToLikeBonus(tss);
        }).AddTo(root);
    }

    /// <summary>
    /// With 25 stars and MaxClothLikeBonusX of 2, the result is 1 + (25 / 50) * 2 = 2; zero stars
    /// gives 1.
    /// </summary>
    public float StarsToLikeBonus(float stars) {
        return 1 + (stars / maxStarAmount) * game.settings.MaxClothLikeBonusX;
    }

    List<ClothStars> calculateClothesStarStatus(List<List<string>> tagLists) {
        var clothStarsItems = new List<ClothStars>();

        for (int i = 0; i < tagLists.Count; i++) {
            var tagList = tagLists[i];
            clothStarsItems.AddRange(getClothesStarsForTags(tagList));
        }

        return clothStarsItems;
    }
    /// <summary>
    /// When checkLocation is false, bonus stars are kept whatever the current theme.
    /// </summary>
    public List<ClothStars> getClothesStarsForTags(List<string> tagList, bool checkLocation = true) {
        var starsItems = new List<ClothStars>();
        for (int t = 0; t < tagList.Count; t++) {
            var clothStars = parseClothStars(tagList[t]);
            if (clothStars != null) {
                if (!clothStars.isBonusStar()
                    || !checkLocation
                    || tagMatchesCurrentLocation(clothStars)) {
                    starsItems.Add(clothStars);
                }
            }
        }
        return starsItems;
    }
    /// <summary>
    /// A substring test of the enum name against the theme, so the theme "Gym" matches GymStars.
    /// </summary>
    bool tagMatchesCurrentLocation(ClothStars cs) {
        return cs.Type.ToString().Contains(game.Player.StreamingTheme.Value);
    }
    /// <summary>
    /// "GymStarsX3" splits on X into "GymStars" and "3", giving type GymStars and amount 3. Tags
    /// without "Stars" yield null and are skipped by the caller.
    /// </summary>
    ClothStars parseClothStars(string tag) {
        if (!string.IsNullOrEmpty(tag) && tag.Contains("Stars")) {
            string[] parts = tag.Split("X".ToCharArray());
            ClothStarsType type = parts.asEnum<ClothStarsType>(0, parts.toError<ClothStarsType>());
            int amount = parts.asInt(1, parts.toError<int>());
            return new ClothStars(type, amount);
        }
        return null;
    }
}

public static class ClothStarsExt {
    /// <summary>
    /// Only the Gym and Nightclub types are location bonus stars.
    /// </summary>
    public static bool isBonusStar(this ClothStars cs) {
        switch (cs.Type) {
            case ClothStarsType.GymStars:
            case ClothStarsType.NightclubStars:
                return true;
            default:
                return false;
        }
    }
}

public class ClothStars {
    public ClothStarsType Type;
    public int Amount;
    public ClothStars(ClothStarsType t, int a) {
        Type = t;
        Amount = a;
    }
}
