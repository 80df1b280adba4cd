/*
 * Grants coins and likes earned while the player was away and, after a long enough absence, shows
 * a welcome-back popup whose counters roll up to those amounts. Init reacts to the away-likes
 * stream; Start wires the daily-double ad, the counter text bindings and which of the two buttons
 * is visible. Watching the ad grants the same amounts again and rolls the counters toward twice
 * the original. The pending amounts in m_idleEarnings and m_idleLikes are cleared when the ad pays
 * out or the popup is closed.
 */
using System;
using UniRx;
using Zenject;
using UnityEngine;
using UnityEngine.UI;
using Big;

public class WelcomeBackManager : MonoBehaviour
{
    [Inject]
    GameService game;

    [Inject]
    RewardService rewards;

    [Inject]
    AdService Ads;

    [Inject]
    GameSettings settings;

    [Inject]
    BaseData baseData;

    [Inject]
    FrequencyCaps AdCaps;

    [Inject]
    TimeService timeService;

    [Inject]
    FametubeService fametubeService;

    [SerializeField] Text GoldEarnedText;
    [SerializeField] Text LikesEarnedText;
    [SerializeField] GameObject DoubleButton;
    [SerializeField] GameObject LetsGoButton;
    [SerializeField] GameObject WelcomebackPopup;

    bool m_rollText = false;
    BigDouble m_textRollSpeed = 1;
    BigDouble m_likeTextRollSpeed = 1;

    ReactiveProperty<BigDouble> m_profitRollValue = new ReactiveProperty<BigDouble>(0);
    ReactiveProperty<BigDouble> m_maxProfitRollValue = new ReactiveProperty<BigDouble>(0);
    ReactiveProperty<BigDouble> m_likeRollValue = new ReactiveProperty<BigDouble>(0);
    ReactiveProperty<BigDouble> m_maxLikeRollValue = new ReactiveProperty<BigDouble>(0);

    BigDouble m_idleEarnings = 0;
    BigDouble m_idleLikes = 0;
    ReactiveProperty<bool> DailyAdReady;

    [Inject]
    void Init()
    {
        // Ignores values below one like and any value arriving while a prestige is in progress.
        game.TotalLikesWhileAway.Where(earnings => 
        earnings >= 1 && !fametubeService.PrestigeOnGoing.Value).Subscribe(earnings =>
        {
            double elapsedTimeSinceLastSave = new System.TimeSpan(
                    timeService.NowTicks() - baseData.LastSaved
                    ).TotalSeconds;
            // Example: 50 likes with CoinsPerLike 2 and IdleCoinMultiplier 3 give 300 coins and
            // 150 likes.
            BigDouble profit = earnings * settings.CoinsPerLike * settings.IdleCoinMultiplier;
            BigDouble likes = earnings * settings.IdleCoinMultiplier;
            
            if (profit >= 1 && likes >= 1)
            {
                // The popup needs more than 10 minutes away, or 2 in debug builds; the rewards
                // below are given either way.
                if (elapsedTimeSinceLastSave > (settings.DebugBuild ? 120 : 10 * 60))
                {
                    
                    m_idleEarnings = profit;
                    m_idleLikes = likes;

                    SetupCoinRollValues(m_idleEarnings);
                    SetupLikeRollValues(m_idleLikes);

                    WelcomebackPopup.SetActive(true);
                    StartRollText();
                }

                GiveEarnings(profit);
                GiveIdleLikes(likes);
            }
        }).AddTo(this);
    }

    void Start()
    {
        Ads.AdsWatched.Where(adWatched => adWatched.placement == AdPlacement.dailydouble).Subscribe(_ => {
            DoubleEarningsAdWatched();
        }).AddTo(this);

        // The double button shows only while an ad is ready and the frequency cap allows this
        // placement; otherwise the plain continue button shows.
        DailyAdReady = Observable.CombineLatest(Ads.AdReady, AdCaps.placementEnabledByCapping(AdPlacement.dailydouble),
              (l, r) => l && r).ToReactiveProperty();

        m_profitRollValue.Select(v => BigString.ToString(v.Floor(2), 2)).SubscribeToText(GoldEarnedText).AddTo(this);
        m_likeRollValue.Select(v => BigString.ToString(v.Floor(2), 2)).SubscribeToText(LikesEarnedText).AddTo(this);

        DailyAdReady.Subscribe(showAd => { DoubleButton.SetActive(showAd); LetsGoButton.SetActive(!showAd); }).AddTo(this);
    }

    void Update()
    {
        // Both counters climb each frame, but only the coin counter decides when to stop, and both
        // then snap to their targets.
        if (m_rollText)
        {
            m_profitRollValue.Value += m_textRollSpeed * Time.deltaTime;
            m_likeRollValue.Value += m_likeTextRollSpeed * Time.deltaTime;

            if (m_profitRollValue.Value >= m_maxProfitRollValue.Value)
            {
                m_rollText = false;
                m_profitRollValue.Value = m_maxProfitRollValue.Value;
                m_likeRollValue.Value = m_maxLikeRollValue.Value;
            }
        }
    }

    public void DoubleButtonClicked()
    {
        Ads.ShowAd(AdPlacement.dailydouble);
    }

    /// <summary>
    /// Grants the amounts a second time, then restarts each counter from the single amount toward
    /// double.
    /// </summary>
    void DoubleEarningsAdWatched()
    {
        GiveEarnings(m_idleEarnings);
        GiveIdleLikes(m_idleLikes);

        SetupLikeRollValues(m_idleLikes, 2);
        SetupCoinRollValues(m_idleEarnings, 2);

        StartRollText();

        m_idleEarnings = 0;
        m_idleLikes = 0;
    }

    public void WelcomeBack()
    {
        WelcomebackPopup.SetActive(false);
        m_idleEarnings = 0;
        m_idleLikes = 0;
    }

    void StartRollText()
    {
        m_rollText = true;
    }

    /// <summary>
    /// The counter starts at earnings, targets multiplier times earnings and climbs at target over
    /// 2*multiplier per second. Example: 100 with multiplier 2 rolls from 100 to 200 at 50 per
    /// second, taking two seconds; with multiplier 1 start equals target, so the first Update stops
    /// it at once.
    /// </summary>
    void SetupCoinRollValues(BigDouble earnings, float multiplier = 1)
    {
        m_profitRollValue.Value = earnings;
        m_maxProfitRollValue.Value = multiplier * m_profitRollValue.Value;
        m_textRollSpeed = m_maxProfitRollValue.Value / (2 * multiplier);
    }

    /// <summary>
    /// Same scheme as SetupCoinRollValues for the likes counter, which has no stop check of its own
    /// in Update.
    /// </summary>
    void SetupLikeRollValues(BigDouble earnings, float multiplier = 1)
    {
        m_likeRollValue.Value = earnings;
        m_maxLikeRollValue.Value = multiplier * m_likeRollValue.Value;
        m_likeTextRollSpeed = m_maxLikeRollValue.Value / (2 * multiplier);
    }

    void GiveEarnings(BigDouble earnings)
    {
        rewards.GiveReward(new Reward()
        {
            Type = RewardType.addToCoins,
            Amount = earnings
        }, IncomeType.WelcomeBack);
    }

    /// <summary>
    /// Likes are added to prestige likes, not to coins.
    /// </summary>
    void GiveIdleLikes(BigDouble earnings)
    {
        rewards.GiveReward(new Reward()
        {
            Type = RewardType.addToPrestigeLikes,
            Amount = earnings
        }, IncomeType.WelcomeBack);
    }
}
