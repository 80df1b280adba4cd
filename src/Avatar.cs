using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;

/// <summary>
/// A character's look and name: the player's, an NPC's or a boss's.
/// </summary>
public class Avatar
{
    /// <summary>
    /// Which catalogue of items the avatar wears; girl and boy are other names of the same two.
    /// </summary>
    public enum Gender
    {
        FEMALE,
        MALE,
        girl = FEMALE,
        boy = MALE
    }

    public enum PlayerGender
    {
        Female,
        Male
    }

    /// <summary>
    /// Bosses to beat before a prestige.
    /// </summary>
    public const int MaxPrestigeBosses = GameSettings.PRESTIGE_BOSS_REQ;

    public const int MinDisplayName = 3;

    /// <summary>
    /// Player goals to claim before the first prestige.
    /// </summary>
    public const int PlayerGoalsCount = 4;

    public Gender gender = Gender.FEMALE;
    public Color skinColor = Color.white;
    public ReactiveDictionary<EquippableItemType, string> EquippedItems = new ReactiveDictionary<EquippableItemType, string>();
    /// <summary>
    /// The wardrobe's selection; EquippableItemData.EMPTY when nothing is selected.
    /// </summary>
    public ReactiveProperty<EquippableItemData> SelectedItemData = new ReactiveProperty<EquippableItemData>(EquippableItemData.EMPTY);
    public StringReactiveProperty DisplayName = new StringReactiveProperty();

    public Avatar() {
    }

    /// <summary>
    /// The items are copied into EquippedItems.
    /// </summary>
    public Avatar(string displayName, Gender gender, Color skinColor, Dictionary<EquippableItemType, string> equippedItems) {
        DisplayName.Value = displayName;
        this.gender = gender;
        this.skinColor = skinColor;
        foreach (var item in equippedItems) {
            EquippedItems[item.Key] = item.Value;
        }
    }

    /// <summary>
    /// Keeps letters, digits, spaces, '_' and '-', drops leading spaces and cuts the name to
    /// GameSettings.DISPLAY_NAME_MAX_LENGTH. Spaces at the end stay, so that a name can be typed
    /// word by word through this filter.
    /// </summary>
    public static string FilterDisplayName(string name) {
        var kept = new string((name ?? string.Empty).Where(c => char.IsLetterOrDigit(c) || c == ' ' || c == '_' || c == '-').ToArray()).TrimStart();
        return kept.Length > GameSettings.DISPLAY_NAME_MAX_LENGTH ? kept.Substring(0, GameSettings.DISPLAY_NAME_MAX_LENGTH) : kept;
    }
}
