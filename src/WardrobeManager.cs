/*
 * Drives the wardrobe screen by wiring reactive subscriptions in Start, each tied to this
 * component's lifetime with AddTo. The shared hub is player.Avatar.SelectedItemData. Selecting an
 * item drives the buy and locked buttons, the description, the star bonus display and the
 * equipping of owned items. A purchase goes through game.BuyWithGems with GiveItem as its
 * callback, which issues a reward. RewardGiven subscribers then re-notify the selection so that
 * every selection binding refreshes, and equip the item. Item buttons, category badges and
 * collection counts are built only once the tutorial step passes fixed thresholds.
 */
using Security;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using UniRx;
using UniRx.Triggers;
using System.Linq;

public class WardrobeManager : MonoBehaviour
{
  [Inject]
  PlayerData player;
  [Inject]
  AvatarAssetManager avatarAssetManager;
  [Inject]
  GameInstantiator instantiator;
  [Inject]
  UIState uiState;
  [Inject]
  GameService game;
  [Inject]
  NotEnoughGemsRunner gemsRunner;
  [Inject]
  FollowersLeaderboardService leaderboardService;
  [Inject]
  RewardService rewards;
  [Inject]
  LocalizationService loc;
  [Inject]
  ClothStarsService cloths;

  [SerializeField]
  GameObject ClothesInfoNode;
  [SerializeField]
  GameObject femaleEquippableItemIconPrefab;
  [SerializeField]
  GameObject femaleEquippableOutfitIconPrefab;
  [SerializeField]
  GameObject maleEquippableItemIconPrefab;
  [SerializeField]
  GameObject maleEquippableOutfitIconPrefab;
  [SerializeField]
  GameObject hairIconPanel;
  [SerializeField]
  GameObject shirtIconPanel;
  [SerializeField]
  GameObject shoesIconPanel;
  [SerializeField]
  GameObject pantsIconPanel;
  [SerializeField]
  GameObject accessoriesIconPanel;
  [SerializeField]
  GameObject outfitIconPanel;
  [SerializeField]
  Text GemBalanceText;
  [SerializeField]
  GameObject BuyButton;
  [SerializeField]
  Text ItemDescText;
  [SerializeField]
  ToggleGroup ClothesToggles;
  [SerializeField]
  Animator SceneContentAnimator;
  [SerializeField]
  GameObject LockedItemButton;
  [SerializeField]
  Transform LockedItemTierParent;

  [Header("Cloth Indicator Variables")]
  [SerializeField]
  GameObject NewClothesIndicator;
  [SerializeField]
  GameObject NewHairsIndicator;
  [SerializeField]
  GameObject NewShirtsIndicator;
  [SerializeField]
  GameObject NewShoesIndicator;
  [SerializeField]
  GameObject NewPantsIndicator;
  [SerializeField]
  GameObject NewAccessoriesIndicator;
  [SerializeField]
  GameObject NewOutfitsIndicator;
  /// <summary>
  /// Per-category "new item" flags. Each one is handed to the WardrobeItem buttons of its category,
  /// cleared when that category's panel is enabled, and chained together to drive
  /// NewClothesIndicator.
  /// </summary>
  ReactiveProperty<bool> newHairs = new ReactiveProperty<bool>();
  ReactiveProperty<bool> newShirts = new ReactiveProperty<bool>();
  ReactiveProperty<bool> newShoes = new ReactiveProperty<bool>();
  ReactiveProperty<bool> newPants = new ReactiveProperty<bool>();
  ReactiveProperty<bool> newAccessories = new ReactiveProperty<bool>();
  ReactiveProperty<bool> newOutfits = new ReactiveProperty<bool>();

  [Header("Cloth Stats Variables")]
  [SerializeField]
  Text HairCollectionText;
  [SerializeField]
  Text ShirtCollectionText;
  [SerializeField]
  Text ShoesCollectionText;
  [SerializeField]
  Text PantsCollectionText;
  [SerializeField]
  Text AccessoriesCollectionText;
  [SerializeField]
  Text OutfitsCollectionText;
  [SerializeField]
  Text TotalValueOfOwnedItemsText;

  [Header("Cloth Stars Variables")]
  [SerializeField]
  Text GenericStarAmountText;
  [SerializeField]
  Text BonusStarAmountText;
  [SerializeField]
  GameObject GymStars;
  [SerializeField]
  GameObject NightclubStars;
  [SerializeField]
  GameObject GenericStars;
  [SerializeField]
  GameObject GenericStarsIconNode;
  [SerializeField]
  GameObject BonusStarsIconNode;
  [SerializeField]
  GameObject TotalGymBonusBadge;
  [SerializeField]
  GameObject TotalNightclubBonusBadge;

  /// <summary>
  /// Holds the fame tier object currently shown under LockedItemTierParent, so that SetupUnlockTier
  /// can destroy it before creating the next one and only one is displayed at a time.
  /// </summary>
  GameObject unlockTier;

  /// <summary>
  /// Starts as a property with no value, because it is backed by Observable.Never. bindClothStars
  /// replaces it, and any subscription made to the old instance would never receive values, so it
  /// must be reassigned before anything subscribes.
  /// </summary>
  ReactiveProperty<List<ClothStars>> selectedItemClothStars = Observable.Never<List<ClothStars>>().ToReactiveProperty();

  void Start()
  {
    // bindClothStars must stay in this sequence before anything else reads selectedItemClothStars.
    // The tutorial-gated bindings come last.
    bindUserInterface();
    bindSettingInitialOwnedItems();
    bindToggle();
    bindSelection();
    bindPurchasing();
    bindEquippingCloths();
    bindClothStars();
    setbindingsFromTutorialSteps();
  }

  void setbindingsFromTutorialSteps()
  {
    // Take(1) makes each action run once, on the first step above the threshold, so that icons and
    // bindings are never created twice.
    player.TutorialStep
      .Where(ts => ts > 0)
      .Take(1)
      .Subscribe(_ => setupAllButtons())
      .AddTo(this);

    // Badges and collection counts wait for a later step (above 1) than the item buttons (above
    // 0).
    player.TutorialStep
      .Where(ts => ts > 1)
      .Take(1)
      .Subscribe(_ => bindNotificationBadges())
      .AddTo(this);

    player.TutorialStep
      .Where(ts => ts > 1)
      .Take(1)
      .Subscribe(_ => bindCollectionTexts())
      .AddTo(this);
  }

  void bindClothStars()
  {
    // Empty selections are filtered out, so after deselecting, the star display keeps the values
    // of the last real item.
    selectedItemClothStars = player.Avatar.SelectedItemData
      .Where(sid => sid != EquippableItemData.EMPTY)
      .Select(sid => cloths.getClothesStarsForTags(sid.tags))
      .ToReactiveProperty();

    // Each stream sums the Amount values of one star type. For example, the entries Stars 2, Stars
    // 1 and GymStars 3 give generic 3, gym 3 and nightclub 0.
    var genericStarsObs = selectedItemClothStars
      .Select(itms => itms.Where(itm => itm.Type == ClothStarsType.Stars)
      .Select(itm => itm.Amount)
      .Aggregate(0, (a, b) => a + b));
    var gymStarsObs = selectedItemClothStars
      .Select(itms => itms.Where(itm => itm.Type == ClothStarsType.GymStars)
      .Select(itm => itm.Amount)
      .Aggregate(0, (a, b) => a + b));
    var nightclubStarsObs = selectedItemClothStars
      .Select(itms => itms.Where(itm => itm.Type == ClothStarsType.NightclubStars)
      .Select(itm => itm.Amount)
      .Aggregate(0, (a, b) => a + b));

    // The bonus is shown with two decimals and a trailing "x". A bonus of 1.5 shows "1.50x".
    genericStarsObs
      .DistinctUntilChanged()
      .Select(amount => cloths.StarsToLikeBonus(amount))
      .Select(lb => lb.ToString("0.00") + "x")
      .SubscribeToText(GenericStarAmountText)
      .AddTo(this);
    genericStarsObs
      .Select(amnt => amnt > 0)
      .Subscribe(a =>
      {
        GenericStarsIconNode.SetActive(a);
        GenericStars.SetActive(a);
      })
      .AddTo(this);

    // Only positive gym or nightclub sums reach the text, and the merged stream takes whichever
    // arrived last. When both sums are 0 the text keeps its old value, while the icon at
    // BonusStarsIconNode is hidden by the binding below.
    gymStarsObs
      .Where(amnt => amnt > 0)
      .Merge(nightclubStarsObs
      .Where(amnt => amnt > 0))
      .DistinctUntilChanged()
      .Select(amount => cloths.StarsToLikeBonus(amount))
      .Select(lb => lb.ToString("0.00") + "x")
      .SubscribeToText(BonusStarAmountText)
      .AddTo(this);

    gymStarsObs
      .DistinctUntilChanged()
      .Select(amount => amount > 0)
      .SubscribeToActive(GymStars)
      .AddTo(this);
    nightclubStarsObs
      .DistinctUntilChanged()
      .Select(amount => amount > 0)
      .SubscribeToActive(NightclubStars)
      .AddTo(this);
    // (a ? true : b) is a logical OR of the two flags. CombineLatest emits only after both streams
    // have produced a value.
    gymStarsObs
      .Select(gym => gym > 0)
      .CombineLatest(
        nightclubStarsObs
        .Select(night => night > 0),
        (a, b) => a ? true : b)
      .DistinctUntilChanged()
      .SubscribeToActive(BonusStarsIconNode)
      .AddTo(this);

    // Theme badges match the exact strings "Gym" and "Nightclub".
    player.StreamingTheme
      .Select(st => st == "Gym")
      .DistinctUntilChanged()
      .SubscribeToActive(TotalGymBonusBadge)
      .AddTo(this);

    player.StreamingTheme
      .Select(st => st == "Nightclub")
      .DistinctUntilChanged()
      .SubscribeToActive(TotalNightclubBonusBadge)
      .AddTo(this);
  }

  void bindCollectionTexts()
  {
    // Fills all six counts once. After that, only the category of each newly added owned item is
    // recounted.
    setOwnedItemAmountForEquippableItemType(EquippableItemType.Hair);
    setOwnedItemAmountForEquippableItemType(EquippableItemType.Shirt);
    setOwnedItemAmountForEquippableItemType(EquippableItemType.Shoes);
    setOwnedItemAmountForEquippableItemType(EquippableItemType.Pants);
    setOwnedItemAmountForEquippableItemType(EquippableItemType.Accessories);
    setOwnedItemAmountForEquippableItemType(EquippableItemType.Outfit);
    setTotalValueOfOwnedItemsText();

    // The added id is used as a key into the player's equippable item dictionary, so every added
    // id must be present there.
    player.OwnedItems
      .ObserveAdd()
      .Select(added => avatarAssetManager.GetPlayerEquippableItems(player.Avatar)[added.Value].type)
      .Subscribe(eit => setOwnedItemAmountForEquippableItemType(eit))
      .AddTo(this);
  }

  /// <summary>
  /// Counts the category's item ids that appear in OwnedItems. With 3 of 10 shirts owned, the text
  /// becomes "3/10". The total owned value is also refreshed.
  /// </summary>
  void setOwnedItemAmountForEquippableItemType(EquippableItemType eit)
  {
    List<string> clothIDsForET = getClothIDsForEquippableItemType(eit);

    string total = clothIDsForET.Count.ToString();
    string owned = clothIDsForET
      .Where(id => player.OwnedItems.Contains(id))
      .Count()
      .ToString();

    getCollectionTextComponentForEquippableItemType(eit).text =
      owned + "/" + total;

    setTotalValueOfOwnedItemsText();
  }

  void setTotalValueOfOwnedItemsText()
  {
    TotalValueOfOwnedItemsText.text = getTotalValueOfOwnedItems().ToString();
  }

  Text getCollectionTextComponentForEquippableItemType(EquippableItemType eit)
  {
    switch (eit)
    {
      case EquippableItemType.Hair:
        return HairCollectionText;
      case EquippableItemType.Shirt:
        return ShirtCollectionText;
      case EquippableItemType.Shoes:
        return ShoesCollectionText;
      case EquippableItemType.Pants:
        return PantsCollectionText;
      case EquippableItemType.Accessories:
        return AccessoriesCollectionText;
      case EquippableItemType.Outfit:
        return OutfitsCollectionText;
      default:
        // Any type outside the six handled categories throws.
        throw new System.SystemException("Don't know what to do with equippableitemtype: " + eit.ToString());
    }
  }

  List<string> getClothIDsForEquippableItemType(EquippableItemType eit)
  {
    return avatarAssetManager.GetPlayerEquippableItems(player.Avatar)
        .Values
        .Where(c => c.type == eit)
        .Select(c => c.id)
        .ToList();
  }

  /// <summary>
  /// Sums the price of every owned item as a long starting from 0L, so it yields 0 when nothing is
  /// owned.
  /// </summary>
  long getTotalValueOfOwnedItems()
  {
    return avatarAssetManager.GetPlayerEquippableItems(player.Avatar)
      .Values
      .Where(itm => player.OwnedItems.Contains(itm.id))
      .Select(itm => itm.price)
      .Aggregate(0L, (a, b) => a + b);
  }

  void bindUserInterface()
  {
    // StartWith puts the current balance in the text at once. DistinctUntilChanged on the
    // formatted string skips repeated writes of the same number.
    player.Gems
      .Select(g => new Big.BigDouble(g))
      .ToRollingObservable(2f, 0f)
      .Select(gr => gr.ToLong())
      .StartWith(player.Gems.Value)
      .Select(gl => gl.ToString())
      .DistinctUntilChanged()
      .SubscribeToText(GemBalanceText)
      .AddTo(this);

    // Pairwise emits previous/current pairs. Whenever the parent menu changes away from Wardrobe,
    // the selection is cleared, which hides the info node and both buttons.
    uiState.ParentMenuOpen
      .Pairwise()
      .Where(m => m.Previous == Menu.Wardrobe)
      .Subscribe(_ => player.Avatar.SelectedItemData.Value = EquippableItemData.EMPTY)
      .AddTo(this);
  }

  void bindSettingInitialOwnedItems()
  {
    // The first time the menu leaves character creation, the items equipped by then are recorded
    // as owned.
    uiState.MenuOpen
      .Pairwise()
      .Where(m => m.Previous == Menu.CharacterCreation)
      .Take(1)
      .Subscribe(_ => setInitialOwnedItems())
      .AddTo(this);
  }

  void bindToggle()
  {
    // Adds an enable trigger at runtime, so every time the toggle group is enabled all of its
    // toggles are switched off.
    ClothesToggles.gameObject.AddComponent<ObservableEnableTrigger>()
      .OnEnableAsObservable()
      .Subscribe(_ => { ClothesToggles.SetAllTogglesOff(); })
      .AddTo(this);
  }

  void bindSelection()
  {
    // The Buy button needs a real, unowned item that the follower count unlocks. It is
    // re-evaluated only when the selection emits, not when Followers changes.
    player.Avatar.SelectedItemData
      .Select(sid =>
        sid != EquippableItemData.EMPTY
        && !player.OwnedItems.Contains(sid.id)
        && ItemUnlocked(sid, player.Followers.Value))
      .SubscribeToActive(BuyButton)
      .AddTo(this);

    // This is the mirror case: unowned and not yet unlocked. Do passes the same boolean to
    // SetupUnlockTier before the button's visibility is set.
    player.Avatar.SelectedItemData
      .Select(sid =>
        sid != EquippableItemData.EMPTY
        && !player.OwnedItems.Contains(sid.id)
        && !ItemUnlocked(sid, player.Followers.Value))
      .Do(SetupUnlockTier)
      .SubscribeToActive(LockedItemButton)
      .AddTo(this);

    // The localization key is "Cloths." plus the item's name.
    player.Avatar.SelectedItemData
      .Where(sid => sid != EquippableItemData.EMPTY)
      .Select(sid => sid.name)
      .Select(locID => loc.Text("Cloths." + locID))
      .SubscribeToText(ItemDescText)
      .AddTo(this);

    player.Avatar.SelectedItemData
      .Select(sid => sid != EquippableItemData.EMPTY)
      .SubscribeToActive(ClothesInfoNode)
      .AddTo(this);

    // Selecting an item that is already owned equips it immediately. Unowned items are only
    // previewed through the buttons above.
    player.Avatar.SelectedItemData
      .Where(sid => sid != EquippableItemData.EMPTY)
      .Where(sid => player.OwnedItems.Contains(sid.id))
      .Subscribe(sid =>
      {
        avatarAssetManager.EquipAvatarItem(player.Avatar, sid);
      })
      .AddTo(this);
  }

  void bindPurchasing()
  {
    rewards.RewardGiven
      .Where(rg => rg.Source == IncomeType.WardrobePurchase && rg.Reward.Type == RewardType.cloth)
      .Subscribe(rg =>
      {
        // Re-emits the unchanged selection, which a plain assignment of an equal value would not
        // do on a ReactiveProperty. The Buy button then hides because the item is now owned, and
        // the owned-item binding equips it.
        player.Avatar.SelectedItemData.SetValueAndForceNotify(player.Avatar.SelectedItemData.Value);
      })
      .AddTo(this);

    rewards.RewardGiven
      .Where(rg => rg.Source == IncomeType.WardrobePurchase)
      .Subscribe(_ => uiState.Notifications.OnNext(new NotificationBanner("Thank you for your purchase!", null)))
      .AddTo(this);

  }

  void bindEquippingCloths()
  {
    // Every cloth reward except MegaGoalReward equips the rewarded item, looked up by the id in
    // Reward.Parameter.
    rewards.RewardGiven
      .Where(rg =>
        rg.Reward.Type == RewardType.cloth
        && rg.Source != IncomeType.MegaGoalReward)
      .Subscribe(rg =>
      {
        EquippableItemData itemToEquip = avatarAssetManager.GetPlayerEquippableItems(player.Avatar)[rg.Reward.Parameter];
        avatarAssetManager.EquipAvatarItem(player.Avatar, itemToEquip);
      })
      .AddTo(this);

  }

  void bindNotificationBadges()
  {
    // Enabling a category's icon panel clears that category's flag. Each call adds another enable
    // trigger component to the panel.
    bindSettingNewNotificationOff(newHairs, hairIconPanel);
    bindSettingNewNotificationOff(newShirts, shirtIconPanel);
    bindSettingNewNotificationOff(newShoes, shoesIconPanel);
    bindSettingNewNotificationOff(newPants, pantsIconPanel);
    bindSettingNewNotificationOff(newAccessories, accessoriesIconPanel);
    bindSettingNewNotificationOff(newOutfits, outfitIconPanel);

    bindCategoryNewNotificationBadge(newHairs, NewHairsIndicator);
    bindCategoryNewNotificationBadge(newShirts, NewShirtsIndicator);
    bindCategoryNewNotificationBadge(newShoes, NewShoesIndicator);
    bindCategoryNewNotificationBadge(newPants, NewPantsIndicator);
    bindCategoryNewNotificationBadge(newAccessories, NewAccessoriesIndicator);
    bindCategoryNewNotificationBadge(newOutfits, NewOutfitsIndicator);

    // A chained Or over all six category flags drives the overall NewClothesIndicator.
    newHairs.Or(newShirts)
      .Or(newShoes)
      .Or(newPants)
      .Or(newAccessories)
      .Or(newOutfits)
      .SubscribeToActive(NewClothesIndicator)
      .AddTo(this);
  }

  void bindSettingNewNotificationOff(ReactiveProperty<bool> b, GameObject g)
  {
    g.AddComponent<ObservableEnableTrigger>()
       .OnEnableAsObservable()
       .Subscribe(_ => { b.Value = false; })
       .AddTo(this);
  }

  void bindCategoryNewNotificationBadge(ReactiveProperty<bool> showNewClothesIndicator, GameObject g)
  {
    showNewClothesIndicator.SubscribeToActive(g)
      .AddTo(this);
  }

  /**
  * Create all buttons for every category of cloths
  */
  void setupAllButtons()
  {
    // Regular categories use the gender-matched item prefab, while outfits use the gender-matched
    // outfit prefab.
    SetupItemButtons(EquippableItemType.Hair, hairIconPanel.transform, GetEquippableItemIconPrefab());
    SetupItemButtons(EquippableItemType.Shirt, shirtIconPanel.transform, GetEquippableItemIconPrefab());
    SetupItemButtons(EquippableItemType.Shoes, shoesIconPanel.transform, GetEquippableItemIconPrefab());
    SetupItemButtons(EquippableItemType.Pants, pantsIconPanel.transform, GetEquippableItemIconPrefab());
    SetupItemButtons(EquippableItemType.Accessories, accessoriesIconPanel.transform, GetEquippableItemIconPrefab());
    SetupItemButtons(EquippableItemType.Outfit, outfitIconPanel.transform, GetEquippableOutfitItemIconPrefab());
  }
  GameObject GetEquippableItemIconPrefab()
  {
    return player.Avatar.gender == Avatar.Gender.MALE ? maleEquippableItemIconPrefab : femaleEquippableItemIconPrefab;
  }
  GameObject GetEquippableOutfitItemIconPrefab()
  {
    return player.Avatar.gender == Avatar.Gender.MALE ? maleEquippableOutfitIconPrefab : femaleEquippableOutfitIconPrefab;
  }

  void SetupItemButtons(EquippableItemType type, Transform buttonParent, GameObject iconPrefab)
  {
    Dictionary<string, EquippableItemData> playerEquippableItems = avatarAssetManager.GetPlayerEquippableItems(player.Avatar);
    ToggleGroup toggleGroup = buttonParent.GetComponent<ToggleGroup>();
    // Orders the buttons by unlock tier, then price, then AttachmentAggregateId.
    EquippableItemData[] items = playerEquippableItems.Values
      .Where(i => i.type == type)
      .OrderBy(i => i.unlockTier)
      .ThenBy(i => i.price)
      .ThenBy(i => i.AttachmentAggregateId)
      .ToArray();
    // Queue icon generation over multiple frames to avoid freezing the app
    Observable.Zip(
      Observable.EveryUpdate().Take(items.Length),
      items.ToObservable(),
      (index, item) => new { index, item }
    ).Subscribe(indexedItem => SetupItemButton(indexedItem.item, buttonParent, iconPrefab, toggleGroup, indexedItem.index)).AddTo(this);
  }

  /// <summary>
  /// Builds one icon: it instantiates the prefab, applies stencil overrides, and equips this item's
  /// id onto the icon skeleton using Color.clear. It then poses the icon and hands it to its
  /// WardrobeItem together with the toggle group and the category's "new" flag.
  /// </summary>
  public void SetupItemButton(EquippableItemData item, Transform buttonParent, GameObject iconPrefab, ToggleGroup toggleGroup, long index)
  {
    var itemCopy = item;
    GameObject icon = instantiator.Instantiate(iconPrefab);

    Spine.Unity.SkeletonRenderer skeletonRenderer = icon.GetComponentInChildren<Spine.Unity.SkeletonRenderer>();
    avatarAssetManager.SetupStencilMaterialOverrides(skeletonRenderer);
    avatarAssetManager.Equip(skeletonRenderer, itemCopy.id, player.Avatar, false, Color.clear);

    var skeletonAnimation = icon.GetComponentInChildren<Spine.Unity.SkeletonAnimation>();
    // A mix duration of 0 applies the icon pose instantly instead of blending from the prior pose.
    var animationTrackEntry = skeletonAnimation.AnimationState.SetAnimation(0, item.iconAnimation, false);
    animationTrackEntry.mixDuration = 0f;
    skeletonAnimation.Update(0); // needed to actually trigger the animation setting
    skeletonAnimation.LateUpdate(); // needed to actually update the mesh so that the texture shows

    // Passing false keeps the prefab's local layout values rather than its world position.
    icon.transform.SetParent(buttonParent, false);
    icon.GetComponent<WardrobeItem>()
      .SetupItem(itemCopy, toggleGroup, getNotificationPropertyForItemType(itemCopy.type));
  }

  /// <summary>
  /// Uses the same six-way category mapping as the collection text lookup, and throws on any other
  /// type.
  /// </summary>
  ReactiveProperty<bool> getNotificationPropertyForItemType(EquippableItemType eit)
  {
    switch (eit)
    {
      case EquippableItemType.Hair:
        return newHairs;
      case EquippableItemType.Shirt:
        return newShirts;
      case EquippableItemType.Pants:
        return newPants;
      case EquippableItemType.Shoes:
        return newShoes;
      case EquippableItemType.Accessories:
        return newAccessories;
      case EquippableItemType.Outfit:
        return newOutfits;
      default:
        throw new System.SystemException("Don't know what to do with equippableitemtype: " + eit.ToString());
    }
  }

  public void ResetSelectedItem()
  {
    // Clearing the selection hides ClothesInfoNode, BuyButton and LockedItemButton through the
    // selection bindings.
    player.Avatar.SelectedItemData.Value = EquippableItemData.EMPTY;
  }

  void setInitialOwnedItems()
  {
    // The values of EquippedItems are item ids. Each Add reaches any ObserveAdd subscribers, such
    // as the collection counters once they are bound.
    var itms = player.Avatar.EquippedItems.Values.ToList();
    for (int i = 0; i < itms.Count; i++)
    {
      player.OwnedItems.Add(itms[i]);
    }
  }

  public void BuySelectedItem()
  {
    // Buying is skipped for a null selection or an item that is already owned.
    if (player.Avatar.SelectedItemData.Value != null && !player.OwnedItems.Contains(player.Avatar.SelectedItemData.Value.id))
    {
      bool bought = game.BuyWithGems(player.Avatar.SelectedItemData.Value.price, "Wardrobe", GiveItem);

      if (!bought)
      {
        // Reports the shortfall. A price of 500 with 320 gems passes 180.
        gemsRunner.NotEnoughGems(player.Avatar.SelectedItemData.Value.price - player.Gems.Value);
      }
    }
  }

  /// <summary>
  /// Reads the id from the selection at the moment the callback runs, so the selection decides
  /// which item is rewarded.
  /// </summary>
  void GiveItem()
  {
    string id = player.Avatar.SelectedItemData.Value.id;
    // The WardrobePurchase source triggers both the selection refresh and the thank-you banner in
    // bindPurchasing.
    rewards.GiveReward(new Reward { Type = RewardType.cloth, Amount = 1, Parameter = id }, IncomeType.WardrobePurchase);
    AudioController.Instance.QueueEvent(new AudioEvent("PurchaseWearable", AUDIOEVENTACTION.Play));
    // The second sound event name is built from the gender, as "MaleWohoo" or "FemaleWohoo".
    string gender = player.Avatar.gender == Avatar.Gender.MALE ? "Male" : "Female";
    AudioController.Instance.QueueEvent(new AudioEvent(gender + "Wohoo", AUDIOEVENTACTION.Play));
  }

  bool ItemUnlocked(EquippableItemData eid, int followers)
  {
    // An item is unlocked when followers reach the tier limit. With a limit of 1000, 999 followers
    // means locked and 1000 means unlocked.
    return followers >= leaderboardService.GetLeaderboardTier(eid.unlockTier).Limit;
  }

  private void SetupUnlockTier(bool locked)
  {
    // When locked is false nothing here changes.
    if (locked)
    {
      if (unlockTier != null)
      {
        RXExt.DestroyAndNotify(unlockTier);
      }

      EquippableItemData currentItem = player.Avatar.SelectedItemData.Value;
      TierID currentItemTier = currentItem.unlockTier;
      // The prefab path is "FameTiers/FameTier_" followed by the tier value's text.
      unlockTier = instantiator.Instantiate("FameTiers/FameTier_" + currentItemTier);
      unlockTier.transform.SetParent(LockedItemTierParent, false);
    }
  }
}
