/*
 * Drives the wardrobe in the booted game: selecting an item, buying it with gems, how equipping
 * affects an outfit, and the cloth-star like boost. Results are checked on the player's data, the
 * wardrobe's child objects and the Spine skeleton of the player's avatar. Items come from
 * AvatarAssetManager.GetPlayerEquippableItems, keyed by id, or from the parsed item tables. The
 * last test parses those tables directly and checks that NPCs and location rewards point only at
 * items of matching type in their gender's catalogue.
 */
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The wardrobe: item buttons select, gems buy and equip, outfits give way, cloth stars boost likes.
public class WardrobeTests
{
    /// <summary>
    /// Finds a direct child by name. Transform.Find returns null for a missing name, so reading
    /// gameObject then throws.
    /// </summary>
    static GameObject Child(Component screen, string name) => screen.transform.Find(name).gameObject;

    [Fact]
    public void AClickedItemIsBoughtWithGemsOwnedEquippedAndThanked()
    {
        var player = Play.Main();
        // The default shirt is equipped at the start, so equipping the bought shirt is visible as
        // a change.
        Assert.Equal("f_shirt_tee", player.Avatar.EquippedItems[EquippableItemType.Shirt]);
        var wardrobe = GameHost.Find<WardrobeManager>();
        var banners = new List<string>();
        GameHost.Resolve<UIState>().Notifications.Subscribe(n => banners.Add(n.text));
        player.Gems.Value = 100;
        player.TutorialStep.Value = 2;
        // One second at tutorial step 2 lets the wardrobe panels build before an icon is clicked.
        EngineHost.Run(1f, 0.1f);

        // Shirts by tier and price: tee (default), crop top (60 gems), sports top.
        GameObject crop = wardrobe.transform.parent.Find("shirtIconPanel").GetChild(1).gameObject;
        // Clicking the item's toggle selects the item and shows the buy button.
        EngineHost.Click(crop.GetComponentInChildren<Toggle>().gameObject);
        Assert.Equal("f_shirt_crop", player.Avatar.SelectedItemData.Value.id);
        Assert.True(Child(wardrobe, "BuyButton").activeSelf);

        wardrobe.BuySelectedItem();
        EngineHost.Step(0.1f);

        // 100 gems less the crop top's 60 leaves 40.
        Assert.Equal(40L, player.Gems.Value);
        Assert.Contains("f_shirt_crop", player.OwnedItems);
        Assert.Equal("f_shirt_crop", player.Avatar.EquippedItems[EquippableItemType.Shirt]);
        Assert.Equal("Thank you for your purchase!", banners.Single());
        Assert.False(Child(wardrobe, "BuyButton").activeSelf);
        Assert.Equal("1/3", Child(wardrobe, "ShirtCollectionText").GetComponent<Text>().text);
        var self = GameHost.Find<NpcContainer>().GetComponentInChildren<OtherAvatarController>().GetRenderer().Skeleton;
        // The avatar shows the crop top's region on Body02 and nothing on Body01.
        Assert.Equal("f_shirt_crop_body", self.FindSlot("Body02").Attachment.Name);
        Assert.Null(self.FindSlot("Body01").Attachment);
        Assert.Empty(EngineHost.Errors);
    }

    [Fact]
    public void WithoutEnoughGemsTheShortfallOpensTheGemsMenuAndALockedItemShowsItsTier()
    {
        var player = Play.Main();
        var wardrobe = GameHost.Find<WardrobeManager>();
        var items = GameHost.Resolve<AvatarAssetManager>().GetPlayerEquippableItems(player.Avatar);
        player.Gems.Value = 25;
        // The crop top costs 60, so 25 gems leave the 35-gem shortfall checked below and nothing
        // is spent.
        player.Avatar.SelectedItemData.Value = items["f_shirt_crop"];

        wardrobe.BuySelectedItem();

        Assert.Equal(Menu.NotEnoughGems, GameHost.Resolve<UIState>().MenuOpen.Value);
        Assert.Equal(35L, GameHost.Resolve<NotEnoughGemsRunner>().MissingGems.Value);
        Assert.Equal(25L, player.Gems.Value);
        Assert.DoesNotContain("f_shirt_crop", player.OwnedItems);

        // Selecting the leggings, a locked item, replaces the buy button with the locked one and
        // shows the tier icon, D1.
        player.Avatar.SelectedItemData.Value = items["f_pants_leggings"];
        Assert.False(Child(wardrobe, "BuyButton").activeSelf);
        Assert.True(Child(wardrobe, "LockedItemButton").activeSelf);
        Assert.StartsWith("FameTier_D1", Child(wardrobe, "LockedItemTierParent").transform.GetChild(0).name);
    }

    /// <summary>
    /// Hair goes with the party outfit and stays alongside it, but a shirt does not, so the outfit
    /// slot becomes empty.
    /// </summary>
    [Theory]
    [InlineData("f_hair_bob", "f_outfit_party")]
    [InlineData("f_shirt_crop", "")]
    public void EquippingAnItemKeepsTheOutfitOnlyWhenItGoesWithIt(string itemId, string outfitAfter)
    {
        var player = Play.Main();
        var assets = GameHost.Resolve<AvatarAssetManager>();
        var items = assets.GetPlayerEquippableItems(player.Avatar);
        // The outfit is equipped first, so the second equip decides whether it stays.
        assets.EquipAvatarItem(player.Avatar, items["f_outfit_party"]);

        assets.EquipAvatarItem(player.Avatar, items[itemId]);

        Assert.Equal(itemId, player.Avatar.EquippedItems[items[itemId].type]);
        Assert.Equal(outfitAfter, player.Avatar.EquippedItems[EquippableItemType.Outfit]);
        // The player's avatar shows the item, over the outfit or with the outfit gone.
        var skeleton = GameHost.Find<NpcContainer>().GetComponentInChildren<OtherAvatarController>().GetRenderer().Skeleton;
        // The item's first attachment names the slot and the region that this slot must now show.
        var first = (SpineAtlasRegionAttachment)items[itemId].attachments[0];
        Assert.Equal(first.region, skeleton.FindSlot(first.slot).Attachment.Name);
        // Hips01 shows the outfit's hips while the outfit stays, and the jeans' hips once it is
        // gone.
        Assert.Equal(outfitAfter == "" ? "f_pants_jeans_hips" : "f_outfit_party_hips", skeleton.FindSlot("Hips01").Attachment.Name);
    }

    /// <summary>
    /// The same cap counts 4 stars in the gym and 2 in the nightclub, because GymStarsX2 counts
    /// only in its location.
    /// </summary>
    [Theory]
    [InlineData("Gym_1", 4)]
    [InlineData("Nightclub_1", 2)]
    public void ALocationStarCountsOnlyInItsLocation(string location, int stars)
    {
        var player = Play.Main();
        var cloths = GameHost.Resolve<ClothStarsService>();
        var assets = GameHost.Resolve<AvatarAssetManager>();
        player.TutorialStep.Value = 2;
        player.Location.Value = location;
        EngineHost.Step(0.1f);

        // The cap: StarsX2 and GymStarsX2.
        assets.EquipAvatarItem(player.Avatar, assets.GetPlayerEquippableItems(player.Avatar)["f_acc_cap"]);

        // The multiplier is 1 plus stars divided by 50 times MaxClothLikeBonusX. With 4 stars that
        // is 1 + 0.08 × MaxClothLikeBonusX, compared to four decimals.
        Assert.Equal(1f + stars / 50f * GameHost.Resolve<GameSettings>().MaxClothLikeBonusX, cloths.TotalLikeboostMultiplier.Value, 4);
    }

    [Fact]
    public void TheItemTablesParse()
    {
        var female = EquippableItemParser.ParseEquippableItems(Avatar.Gender.FEMALE);
        var bob = female["f_hair_bob"];
        var front = (SpineAtlasRegionAttachment)bob.attachments[0];
        // The first attachment of the bob hair gives its slot, region and atlas.
        Assert.Equal(("HairFront02", "f_hair_bob_front", "Assets_Atlas"), (front.slot, front.region, front.atlas));
        Assert.Equal(EquippableItemParser.HexToColor("8E24AA"), front.customColors.mainR);
        Assert.Equal((EquippableItemType.Hair, "BobHair", "Icon_Hair", 40L, TierID.W1), (bob.type, bob.name, bob.iconAnimation, bob.price, bob.unlockTier));
        Assert.Equal(new[] { "StarsX1" }, bob.tags);
        Assert.Equal(TierID.D1, female["f_hair_bun"].unlockTier);
        Assert.Equal(new[] { "Head03" }, female["f_hair_bun"].disabledSlots);
        Assert.Empty(female["f_acc_none"].attachments);
        Assert.Contains("GymStarsX2", EquippableItemParser.ParseItemTags());

        // Every NPC and location reward wears items of its own catalogue; each category has a default.
        foreach (Avatar.Gender gender in new[] { Avatar.Gender.FEMALE, Avatar.Gender.MALE })
        {
            var items = EquippableItemParser.ParseEquippableItems(gender);
            // Each NPC item's key is the category it is worn in, and it must match the type of the
            // item it names.
            Assert.All(NpcParser.LoadNpcs(gender).SelectMany(n => n.Items), i => Assert.Equal(i.Key, items[i.Value].type));
            // Location rewards with an empty cloth id give no item and are skipped; the other
            // rewards must not be tagged hidden.
            Assert.All(LocationUnlockParser.parse().Select(l => gender == Avatar.Gender.FEMALE ? l.FemaleClothID : l.MaleClothID).Where(id => id != ""),
                id => Assert.DoesNotContain("hidden", items[id].tags));
            // Counts the distinct types among default-tagged items, so two defaults in one type
            // still count once toward the five.
            Assert.Equal(5, items.Values.Where(i => i.tags.Contains(EquippableItemData.TAG_DEFAULT)).Select(i => i.type).Distinct().Count());
        }
    }
}
