/*
 * Describes one equippable item (type, name, icon clip, attachments, tags, price, unlock tier and
 * disabled slots) and offers static lookups between item types and skeleton slot names. The
 * constructor derives AttachmentAggregateId from items with several attachments. Each slot lookup
 * rebuilds the type-to-slots dictionary, in which the outfit entry is every other type's slots
 * plus the outfit-only slots. GetDisabledSlotItemTypes maps each disabled slot back to the first
 * non-outfit type that lists it.
 */
using System.Collections.Generic;
using System.Linq;

public class EquippableItemData
{
    /// <summary>
    /// Stays empty unless the item has two or more attachments.
    /// </summary>
    public string AttachmentAggregateId = string.Empty;

    public const string TAG_DEFAULT = "default";

    public const string TAG_HIDDEN = "hidden";

    public const string TAG_OUTFIT_PREFIX = "outfit_";

    public string id, name;

    public EquippableItemType type;

    public string iconAnimation;
    public EquippableItemAttachment[] attachments;

    public List<string> tags;

    public long price;

    public TierID unlockTier;

    public string[] disabledSlots;

    /// <summary>
    /// Has null attachments and tags, so its aggregate id is empty and disabledSlots is an empty
    /// array.
    /// </summary>
    public static EquippableItemData EMPTY =
        new EquippableItemData(string.Empty, EquippableItemType.None, string.Empty, string.Empty, null, null);

    public static string[] OUTFIT_SPECIFIC_SLOTS =
    {
        "Head04_Left",
        "Head04_Right",
        "Head05_Left",
        "Head05_Right",
        "Head06_Left",
        "Head06_Right",
        "Head08",
        "Beard01"
    };

    public EquippableItemData(string id, EquippableItemType itemType, string name, string iconAnimation,
        EquippableItemAttachment[] attachments, List<string> tags, long price = 0L,
        TierID unlockTier = TierID.W1, string[] disabledSlots = null)
    {
        this.id = id;
        this.type = itemType;
        this.name = name;
        this.iconAnimation = iconAnimation;
        this.attachments = attachments;
        this.tags = tags;
        this.price = price;
        this.unlockTier = unlockTier;
        // A null argument becomes an empty array so GetDisabledSlotItemTypes can always enumerate
        // it.
        this.disabledSlots = disabledSlots ?? new string[0];
        // Sorting by slot before joining makes the id independent of attachment order: {id "a",
        // slot "Legs"} and {id "b", slot "Body"} give "b-a" in either order. One attachment or
        // none leaves the id empty.
        if (attachments != null && attachments.Length > 1)
        {
            AttachmentAggregateId =
                attachments
                    .OrderBy(a => a.slot)
                    .Select(a => a.id)
                    .Aggregate((a, b) => a + "-" + b);
        }
    }

    /// <summary>
    /// The <see cref="EquippableItemType.Outfit"/> slot list holds the slots of all other item types
    /// plus <code>EquippableItemData.OUTFIT_SPECIFIC_SLOTS</code>.
    /// </summary>
    /// <returns>Dictionary of name of the slots for each item type</returns>
    private static Dictionary<EquippableItemType, string[]> GetSlotNamesByItemType()
    {
        var slotsByItemType = new Dictionary<EquippableItemType, string[]>
        {
            { EquippableItemType.None, new string[0] },
            {
                EquippableItemType.Hair, new[]
                {
                    "HairFront01",
                    "HairBack01",
                    "HairSideLeft01",
                    "HairSideRight01",
                    "HairFront02",
                    "HairFront03",
                    "HairSideLeft02",
                    "HairSideRight02",
                    "HairBack02",
                    "Head02",
                    "HairBase01",
                    "Beard01",
                    "Beard02"
                }
            },
            {
                EquippableItemType.Shirt, new[]
                {
                    "Body01",
                    "Body02",
                    "Body03",
                    "Arm01_UpLeft",
                    "Arm01_UpRight",
                    "Arm01_DownLeft",
                    "Arm01_DownRight",
                    "Hips04",
                    "Body04",
                    "Body05",
                    "Hips04",
                    "Body06",
                    "Body07_Left",
                    "Body07_Right",
                    "Head05",
                    "Head07_Right",
                    "Head07_Left"
                }
            },

            {
                EquippableItemType.Shoes, new[]
                {
                    "Foot00_Left_Pose1",
                    "Foot00_Left_Pose3",
                    "Foot00_Right_Pose1",
                    "Foot00_Right_Pose3",
                    "Foot01_Left_Pose1",
                    "Foot01_Right_Pose1",
                    "Foot02_Left_Pose3",
                    "Foot02_Right_Pose3"
                }
            },
            { EquippableItemType.Jacket, new string[0] },

            {
                EquippableItemType.Pants, new[]
                {
                    "Hips01",
                    "Hips02",
                    "Hips03",
                    "Hips05",
                    "LegUp01_Right",
                    "LegUp01_Left",
                    "LegDown01_Right",
                    "LegDown01_Left",
                    "LegUp02_Right",
                    "LegUp02_Left",
                    "LegUp03_Right",
                    "LegUp03_Left"
                }
            },
            {
                EquippableItemType.Accessories, new[]
                {
                    "Head01",
                    "Head03"
                }
            }
        };
        // Runs before the Outfit key is added, so the outfit list doesn't include itself. There is
        // no Distinct, so a slot listed in several places (such as "Beard01", under Hair and in
        // the outfit-only slots) appears that many times.
        var outfitSlots = slotsByItemType.SelectMany(i => i.Value).Concat(OUTFIT_SPECIFIC_SLOTS);
        slotsByItemType[EquippableItemType.Outfit] = outfitSlots.ToArray();

        return slotsByItemType;
    }

    public EquippableItemType[] GetDisabledSlotItemTypes()
    {
        // Distinct collapses several disabled slots of the same type into one entry, so {"Hips01",
        // "Hips02"} gives just Pants.
        return disabledSlots.Select(GetNonOutfitTypeForSlotName).Distinct().ToArray();
    }

    public static string[] GetSlotNames(EquippableItemType itemType)
    {
        // Each call builds a new dictionary, twice here, so the returned array is fresh and
        // changing it has no effect on later lookups.
        if (!GetSlotNamesByItemType().ContainsKey(itemType))
            return new string[0];

        return GetSlotNamesByItemType()[itemType];
    }

    /// <summary>
    /// Returns the corresponding equippable item type for the specified slot name.
    /// Note: this will never return <see cref="EquippableItemType.Outfit"/>
    /// </summary>
    public static EquippableItemType GetNonOutfitTypeForSlotName(string slotName)
    {
        // Takes the first matching non-outfit entry in enumeration order, so "Beard01" maps to
        // Hair. For a slot found nowhere, FirstOrDefault yields a default pair whose Key is the
        // enum's default value.
        return GetSlotNamesByItemType()
            .Where(e => e.Value.Contains(slotName) && e.Key != EquippableItemType.Outfit)
            .FirstOrDefault()
            .Key;
    }
}
