/*
 * Forwards cat and daily-double ad requests to the injected ad service and reacts to its result
 * streams from Start onward. Skipped or failed shows for the cat, daily-double or map placements
 * are pushed to the UI state. Every watched ad adds one to the player's session and lifetime
 * counts and appends a history entry.
 */
using UnityEngine;
using UniRx;
using Zenject;
using System;
using System.Linq;
using UnityEngine.Advertisements;

public class AdManager : MonoBehaviour {
    [Inject] AdService ads;
    [Inject] GameService game;
    [Inject] UIState uiState;
    [Inject] TimeService timeService;
	public void ShowCatAd()
	{
		ads.ShowAd(AdPlacement.cat);
	}

    public void ShowDailyDoubleAd()
    {
        ads.ShowAd(AdPlacement.dailydouble);
    }

    void Start()
    {
        ads.AdsFailed.Where(f=> f.placement == AdPlacement.cat || 
                            f.placement == AdPlacement.dailydouble || 
                            f.placement == AdPlacement.map)
                     .Where(f=>f.result == AdService.V2PShowResult.Skipped || f.result == AdService.V2PShowResult.Failed)
                     .Subscribe(f=> { uiState.FailedAds.OnNext(f.result); }).AddTo(this);
        ads.AdsWatched.Subscribe(watched=>
        { 
            game.Player.AdsInSession++;
            game.Player.AdsInLifetime++;
            // The entry's time comes from the injected time service rather than from the system
            // clock.
            game.Player.AdsWatched.Add(new AdHistory{placement = watched.placement, time = timeService.NowTicks()});
           
        }).AddTo(this);
    }
}
