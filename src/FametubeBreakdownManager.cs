/*
 * Plays the prestige results screen and then the tier-unlock screen that may follow it. Opening
 * the PrestigeBreakdown menu starts a coroutine that counts likes down to zero while followers and
 * the like bonus count up. A progress slider then fills toward the next leaderboard tier. If that
 * tier's limit is reached, setting TierUnlocked switches to the unlock view, which gathers the
 * rewards of every tier passed and reveals one per button click. The collected cloth IDs and gem
 * total stay in fields until ContinueFromButton hands them to the prestige call and CleanUp resets
 * everything.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using DG.Tweening;
using System;
using Zenject;
using Big;
public class FametubeBreakdownManager : MonoBehaviour
{
    [Inject]
    private UIState uiState;
    [Inject]
    private PlayerData player;
    [Inject]
    private GameService game;
    [Inject]
    private GameSettings settings;
    [Inject]
    private GameInstantiator instantiator;
    [Inject]
    private FollowersLeaderboardService leaderboardService;
    [Inject]
    private FametubeService fametubeService;
    [Inject]
    private AvatarAssetManager avatarAssetManager;
    [Inject]
    private MapService map;
    [Inject]
    private LocalizationService loc;
    [SerializeField]
    private Text LikeText;
    [SerializeField]
    private Text FollowersText;
    [SerializeField]
    private Text LikeBoostText;
    [SerializeField]
    private Button Button;
    [SerializeField]
    private Transform FametierImageNode;
    [SerializeField]
    private Transform FametierUnlocksImageNode;
    [SerializeField]
    private Transform RewardsNode;
    [SerializeField]
    private Animator Animator;
    [SerializeField]
    private Slider TierSlider;
    [SerializeField]
    private Text TierSliderText;
    [SerializeField]
    private GameObject BreakdownNode;
    [SerializeField]
    private GameObject UnlockNode;
    [SerializeField]
    private Button UnlocksButton;
    [SerializeField]
    private Text UnlockedClothsAmountText;

    [SerializeField]
    private GameObject ClothRewardPrefab;
    [SerializeField]
    private GameObject GemRewardPrefab;

    #region Breakdown
    [SerializeField]
    private float RollTextDuration = 1.5f;
    [SerializeField]
    private float RollSliderDuration = 2f;
    /// <summary>
    /// True while the breakdown animation runs; Start hides the continue Button whenever it is
    /// true.
    /// </summary>
    private ReactiveProperty<bool> FlowOn = new ReactiveProperty<bool>();
    #endregion

    #region Tier Unlock
    /// <summary>
    /// Built from a source that never emits, so it holds no value and its subscriber in Start stays
    /// silent until BreakdownFlow assigns a tier.
    /// </summary>
    private ReactiveProperty<LeaderboardTier> TierUnlocked = Observable.Never<LeaderboardTier>().ToReactiveProperty();
    private GameObject m_currTierImage;
    private GameObject m_newTierImage;
    #endregion

    #region RewardImages
    /// <summary>
    /// Reward icons shown so far in the unlock view, kept so CleanUp can destroy them.
    /// </summary>
    private List<GameObject> m_rewardImages = new List<GameObject>();
    /// <summary>
    /// Cloth IDs and gem total gathered by TierUnlockFlow and consumed by ContinueFromButton; both
    /// stay empty/zero when no tier is unlocked.
    /// </summary>
    private List<string> m_rewardClothIDs = new List<string>();
    private int m_gemRewardAmount;

    /// <summary>
    /// Subscriptions are tied to this component's lifetime; each opening of the PrestigeBreakdown
    /// menu restarts the breakdown from a clean state.
    /// </summary>
    private void Start()
    {
        uiState.MenuOpen.Where(m => m == Menu.PrestigeBreakdown).Subscribe(_ =>
        {
            UnlockNode.SetActive(false);
            BreakdownNode.SetActive(true);
            StartCoroutine(BreakdownFlow());

        }).AddTo(this);

        // Fires only on an assigned value, i.e. after the breakdown ends with a new tier reached.
        TierUnlocked.Subscribe(tu =>
        {
            UnlockNode.SetActive(true);
            BreakdownNode.SetActive(false);
            TierUnlockFlow(tu);
        }).AddTo(this);

        //block clicking while flow is on
        FlowOn.Select(f => !f).SubscribeToActive(Button.gameObject).AddTo(this);
    }

    private IEnumerator BreakdownFlow()
    {
        // Destroys the previous run's tier images, which also disposes every roll subscription
        // attached to them.
        CleanUp();

        FlowOn.Value = true;

        float duration = RollTextDuration; //in seconds

        //Like roll values
        BigDouble likes = player.PrestigeLikes.Value;
        // Speed chosen so likes drop from their value to zero in `duration` seconds, e.g. 300
        // likes over 1.5s fall at 200 per second.
        BigDouble likeRollSpeed = likes * (1f / duration);
        ReactiveProperty<BigDouble> likeRollValue = new ReactiveProperty<BigDouble>(likes);
        LikeText.text = BigString.ToString(likeRollValue.Value, 2);

        //Follower roll values
        int newFollowers = game.EarnedFollowers.Value;
        int newTotalFollowers = player.Followers.Value + newFollowers;
        // Followers count up from the current total by newFollowers over `duration`.
        float followerRollSpeed = newFollowers * (1f / duration);
        ReactiveProperty<int> followersRollValue = new ReactiveProperty<int>(player.Followers.Value);
        FollowersText.text = player.Followers.Value.ToString();

        //Like Bonus roll values
        float newLikeBonusPercentage = (game.EarnedFollowers.Value + player.Followers.Value) * settings.PrestigeProfitMultiplierBasePercentage;
        float currentLikeBonusPercentage = player.Followers.Value * settings.PrestigeProfitMultiplierBasePercentage;
        // Equals earned followers times the base percentage: base 2, 10 followers, 5 earned gives
        // current 20%, new 30%, added 10%, so the bonus text rolls from 20% upward at about 6.67%
        // per second.
        float addedLikeBonusPercentage = newLikeBonusPercentage  - currentLikeBonusPercentage;
        float addedLikeBonusRollSpeed = addedLikeBonusPercentage * (1f / duration);
        ReactiveProperty<BigDouble> addedLikeBonusRollValue = new ReactiveProperty<BigDouble>(currentLikeBonusPercentage);
        LikeBoostText.text = BigString.ToString(addedLikeBonusRollValue.Value, 2) + "%";

        //leaderboard progress values
        LeaderboardTier currLT = leaderboardService.CurrentLeaderboardTier.Value;
        LeaderboardTier nextLT = currLT.nextLeaderboardTier(leaderboardService.LeaderboardTiers);

        //Check if next LT exists so that we can use it later
        nextLT = nextLT == null ? currLT : nextLT; 

        // This image doubles as the lifetime owner of all roll subscriptions below, so destroying
        // it stops them.
        m_currTierImage = setupLeaderboardTierImage(currLT, FametierImageNode);

        //progress bar roll values
        float sliderDuration = RollSliderDuration; //in seconds
        // When no next tier exists, nextLT was set to currLT, so the current tier's limit is used.
        int nextReq = nextLT.Limit;
        // Caps progress at a full bar, e.g. limit 1000 and 400 total followers gives 400 and a
        // target of 0.4 reached at 0.2 per second over 2 seconds.
        float followers = Mathf.Min(newTotalFollowers, nextReq);
        float progressSpeedNormalized = (followers / nextReq) * (1f / sliderDuration);
        float targetProgressSliderValue = (followers / nextReq); //slider always starts at 0, no point of calculating start value
        ReactiveProperty<float> progressSliderValue = new ReactiveProperty<float>(0f);
        TierSliderText.text = "0" + " / " + nextReq.ToString("N0");
        TierSlider.value = 0f;

        //<Roll Page>
        yield return new WaitForSeconds(1.5f);

        //Kill rolls when done
        var stopRoll = likeRollValue.Where(rv => rv <= 0).Select(_ => true).Take(1);

        //Roll likes
        Observable.EveryUpdate()
            .TakeUntil(stopRoll)
            .Subscribe(_ =>
            {
                // The per-frame follower increment is cast to int, so small speeds truncate to
                // zero (30 followers over 1.5s at 60 fps is 0.33 per frame); the stop handler
                // below writes the exact final totals. If likes start at zero, the stop signal
                // fires on subscription and nothing rolls.
                likeRollValue.Value -= (likeRollSpeed * Time.deltaTime);
                followersRollValue.Value += (int)(followerRollSpeed * Time.deltaTime);
                addedLikeBonusRollValue.Value += addedLikeBonusRollSpeed * Time.deltaTime;

            }).AddTo(m_currTierImage);

        //Set rolling dialog texts
        likeRollValue
            .Select(rv => BigString.ToString(rv, 2))
            .TakeUntil(stopRoll)
            .SubscribeToText(LikeText)
            .AddTo(m_currTierImage);
        followersRollValue
            .Select(rv => rv.ToString())
            .TakeUntil(stopRoll)
            .SubscribeToText(FollowersText)
            .AddTo(m_currTierImage);
        addedLikeBonusRollValue
            .Select(rv => BigString.ToString(rv, 2) + "%")
            .TakeUntil(stopRoll)
            .SubscribeToText(LikeBoostText)
            .AddTo(m_currTierImage);

        //Fail safe for let rolling not stopping at 0
        stopRoll.Take(1).Subscribe(_ => {
            LikeText.text = "0";
            FollowersText.text = newTotalFollowers.ToString();
            LikeBoostText.text = BigString.ToString(newLikeBonusPercentage, 2) + "%";

        }).AddTo(m_currTierImage);

        //Play audioevent
        AudioController.Instance.QueueEvent(new AudioEvent("PrestigeNumbers", AUDIOEVENTACTION.Play));

        // Covers the roll plus a three second pause before the slider starts.
        yield return new WaitForSeconds(duration + 3f);
        //</Roll Page>


        //Kill rolls when done
        var stopProgressRoll = progressSliderValue.Where(rv => rv >= targetProgressSliderValue).Select(_ => true).Take(1);

        //Roll progress bar
        Observable.EveryUpdate()
            .TakeUntil(stopProgressRoll)
            .Subscribe(_ =>
            {
                // Fills the slider linearly until it meets the target; a zero target stops it at
                // once.
                progressSliderValue.Value += (progressSpeedNormalized * Time.deltaTime);

            }).AddTo(m_currTierImage);

        //Set slider and text
        progressSliderValue
            .TakeUntil(stopProgressRoll)
            .Subscribe(psv => TierSlider.value = psv)
            .AddTo(m_currTierImage);

        // Shows the follower count implied by the current fill, e.g. 0.25 of 1000 reads "250 /
        // 1,000".
        progressSliderValue
            .Select(psv => (nextReq * psv).ToString("N0") + " / " + nextReq.ToString("N0"))
            .TakeUntil(stopProgressRoll)
            .SubscribeToText(TierSliderText)
            .AddTo(m_currTierImage);

        //Fail safe for let rolling not stopping at 0
        stopProgressRoll.Take(1).Subscribe(_ => {
            // Snaps the slider and text to the exact target, since the last frame can overshoot
            // it.
            TierSlider.value = targetProgressSliderValue;
            TierSliderText.text = followers.ToString("N0") + " / " + nextReq.ToString("N0");

        }).AddTo(m_currTierImage);

        //Check if new tier was reached
        bool newTierUnlocked = (newTotalFollowers >= nextReq) && nextLT != currLT;

        // A new tier is only counted when the limit is met and a real next tier exists, so the
        // last tier never triggers the unlock view.
        float waitForSlider = newTierUnlocked ? sliderDuration : sliderDuration + 0.5f;

        //Play audioevent
        AudioController.Instance.QueueEvent(new AudioEvent("PrestigeSlider", AUDIOEVENTACTION.Play));

        yield return new WaitForSeconds(waitForSlider + 1f);

        // Shows the continue button again.
        FlowOn.Value = false;

        if (newTierUnlocked)
        {
            // Looked up from the full new total, so the result can lie several tiers above the
            // next one.
            TierUnlocked.Value = leaderboardService.GetLeaderboardTier(newTotalFollowers);
        }

    }

    /// <summary>
    /// Loads a tier image by its Id-based resource path and parents it keeping its local layout.
    /// </summary>
    private GameObject setupLeaderboardTierImage(LeaderboardTier lt, Transform parent)
    {
        GameObject leaderboardTierImage = instantiator.Instantiate("FameTiers/FameTier_" + lt.Id);
        leaderboardTierImage.transform.SetParent(parent, false);

        return leaderboardTierImage;
    }

    /// <summary>
    /// Precondition: newTier must be reached by stepping forward from the current tier, otherwise
    /// the loop below never meets its Id.
    /// </summary>
    private void TierUnlockFlow(LeaderboardTier newTier)
    {
        Debuggable.debug(this, "SetupTierUnlock");
        m_newTierImage = setupLeaderboardTierImage(newTier, FametierUnlocksImageNode);

        LeaderboardTier tempLT = leaderboardService.CurrentLeaderboardTier.Value;
        // Queue of rewards revealed one per click, ordered by tier, then by location entry, and
        // within an entry location, cloth, gem.
        var itR = new ReactiveCollection<UnlockReward>();
        var equippableItems = avatarAssetManager.GetPlayerEquippableItems(player.Avatar); //gets all items available for prestige, including those unavailable prestige 1

        // <GET REWARDS>
        int clothUnlocksAmount = 0;
        // Do-while so the first step already moves past the current tier, whose rewards are not
        // granted again.
        do
        {
            tempLT = tempLT.nextLeaderboardTier(leaderboardService.LeaderboardTiers);

            //Locations
            for(int i = 0; i < map.LocationUnlocks.Count; i++)
            {
                LocationUnlock lu = map.LocationUnlocks[i];
                if (lu.TierReq == tempLT.Id)
                {
                    if (lu.Location != string.Empty)
                    {
                        itR.Add(new UnlockReward(UnlockRewardType.LOCATION, lu.Location));
                    }
                    // Only the cloth matching the avatar's gender is shown and recorded for the
                    // prestige call.
                    if (lu.FemaleClothID != string.Empty && player.Avatar.gender == Avatar.Gender.FEMALE)
                    {
                        itR.Add(new UnlockReward(UnlockRewardType.CLOTH, lu.FemaleClothID));
                        m_rewardClothIDs.Add(lu.FemaleClothID);
                    }
                    if (lu.MaleClothID != string.Empty && player.Avatar.gender == Avatar.Gender.MALE)
                    {
                        itR.Add(new UnlockReward(UnlockRewardType.CLOTH, lu.MaleClothID));
                        m_rewardClothIDs.Add(lu.MaleClothID);
                    }
                    if(lu.GemReward.Type == RewardType.addToGems)
                    {
                        itR.Add(new UnlockReward(UnlockRewardType.GEM, lu.GemReward.Amount.ToString()));
                        // Gem amounts from all passed tiers are summed for ContinueFromButton.
                        m_gemRewardAmount += lu.GemReward.Amount.ToInt();
                    }
                }
            }

            //Cloths
            foreach (var equippableItem in equippableItems)
            {
                EquippableItemData eid = equippableItem.Value;
                // Counts every equippable item that unlocks at this tier; the count is only shown
                // as text, not revealed as a reward.
                if(eid.unlockTier == tempLT.Id)
                {
                    clothUnlocksAmount++;
                }
            }

        } while (tempLT.Id != newTier.Id);
        //</ GET REWARDS>


        UnlockedClothsAmountText.text = clothUnlocksAmount.ToString() + " " + loc.Text("Prestige.ClothesUnlockedText");


        //Rewards flow
        {
            // Emits the current count on subscribe, so with no rewards the finish trigger fires at
            // once and clicks are never listened to.
            var stopWaitingItUnlocks = itR.ObserveCountChanged(true).Where(c => c == 0).Select(_ => true).Take(1);

            //Show next reward when Button is clicked
            UnlocksButton.OnClickAsObservable().TakeUntil(stopWaitingItUnlocks)
                .Subscribe(_ =>
                {
                    // Each click shows the first queued reward and removes it; removing the last
                    // one ends the flow.
                    UnlockReward ur = itR[0];
                    InstantiateRewardImage(ur);
                    itR.Remove(ur);

                }).AddTo(m_newTierImage);

            //Finish up when no items left
            stopWaitingItUnlocks.Subscribe(_ => {
                // Tied to the new tier image, so CleanUp disposes any still-pending subscription.
                Animator.SetTrigger("UnlocksFinished");

            }).AddTo(m_newTierImage);
        }
    }

    /// <summary>
    /// Builds the icon for one reward under RewardsNode and records it for cleanup.
    /// </summary>
    private void InstantiateRewardImage(UnlockReward ur)
    {
        if(ur.Type == UnlockRewardType.LOCATION)
        {
            GameObject rewardImage = instantiator.Instantiate("Unlocks/" + ur.Id);
            rewardImage.transform.SetParent(RewardsNode, false);
            m_rewardImages.Add(rewardImage);
        }
        else if (ur.Type == UnlockRewardType.CLOTH)
        {
            var equippableItems = avatarAssetManager.GetPlayerEquippableItems(player.Avatar); //gets all items available for prestige, including those unavailable prestige 1
            // For cloths, the reward Id is the key into the player's equippable items, and the
            // item's name picks the localized label.
            string itemName = equippableItems[ur.Id].name;

            GameObject rewardImage = instantiator.Instantiate(ClothRewardPrefab);
            rewardImage.GetComponent<RewardIcon>().Setup(avatarAssetManager.CreateItemIcon(ur.Id, player.Avatar),loc.Text("Cloths." + itemName));
            rewardImage.transform.SetParent(RewardsNode, false);
            m_rewardImages.Add(rewardImage);
        }
        else if (ur.Type == UnlockRewardType.GEM)
        {          
            GameObject rewardImage = instantiator.Instantiate(GemRewardPrefab);
            // For gems, the Id carries the amount as text, shown next to the localized currency
            // name with no icon.
            rewardImage.GetComponent<RewardIcon>().Setup(null, ur.Id + " " + loc.Text("Currency.Gems"));
            rewardImage.transform.SetParent(RewardsNode, false);
            m_rewardImages.Add(rewardImage);
        }
    }

    /// <summary>
    /// Resets all per-run state; called before each breakdown and after continuing.
    /// </summary>
    private void CleanUp()
    {
        FlowOn.Value = false;

        if (m_currTierImage != null)
        {
            m_currTierImage.DestroyAndNotify();
        }

        if (m_newTierImage != null)
        {
            m_newTierImage.DestroyAndNotify();
        }

        if (m_rewardImages.Count > 0)
        {
            CleanUpRewardImages();
        }

        if(m_rewardClothIDs.Count > 0)
        {
            m_rewardClothIDs.Clear();
        }

        m_gemRewardAmount = 0;
    }

    private void CleanUpRewardImages()
    {
        // Walks backwards so removing an entry never shifts an entry not yet visited.
        for (int i = m_rewardImages.Count - 1; i >= 0; i--)
        {
            GameObject ri = m_rewardImages[i];
            Destroy(ri);
            m_rewardImages.Remove(ri);
        }
    }

    /// <summary>
    /// Must pass the collected rewards before CleanUp clears them; then opens the Map menu followed
    /// by PrestigeGoLive.
    /// </summary>
    public void ContinueFromButton()
    {
        fametubeService.Prestige(m_rewardClothIDs, m_gemRewardAmount);

        //Cleanup and animate transition
        CleanUp();
        uiState.OpenMenu(Menu.Map);
        uiState.OpenMenu(Menu.PrestigeGoLive);
    }
    #endregion

    #region STRUCTS
    private enum UnlockRewardType
    {
        CLOTH, LOCATION, GEM
    }

    /// <summary>
    /// Id holds a location name, a cloth ID or a gem amount as text, depending on Type.
    /// </summary>
    private struct UnlockReward
    {
        public UnlockRewardType Type;
        public string Id;

        public UnlockReward(UnlockRewardType ut, string id)
        {
            this.Type = ut;
            this.Id = id;
        }

    }
    #endregion
}
