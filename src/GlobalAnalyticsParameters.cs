/*
 * Builds extra analytics parameters for each SDK from injected game, player and session state. The
 * Facebook and Flurry hooks add nothing. The Firebase hook writes a fixed set of string-valued
 * player and session counters. The injected fields are set by Zenject after construction, so the
 * methods only work once injection has run.
 */
using Facebook.Unity;
using System;
using System.Collections.Generic;
using UnityEngine;
using Zenject;

public class GlobalAnalyticsParameters : GameAnalyticsParameters
{
    [Inject] GameService game;
    [Inject] PlayerData player;
    [Inject] SessionService sessionService;

    public GlobalAnalyticsParameters()
    {
    }

    public void AddFacebookParameters(Dictionary<string, object> p)
    {
        
    }

    public void AddFlurryParameters(Dictionary<string, string> p)
    {
       
    }

    public void AddFirebaseParameters(Dictionary<string, string> p)
    {
        // Dictionary.Add throws if a key is already present, so p must not already hold any of
        // these keys.
        p.Add("Ads_Session", player.AdsInSession.ToString() );
        p.Add("Ads_Lifetime", player.AdsInLifetime.ToString() ); 
        p.Add("Purchases", game.Player.PurchasesMade.ToString() );
        p.Add("Current_Gems", player.Gems.Value.ToString());
        p.Add("Session_Number", player.SessionNumber.Value.ToString());
        p.Add("Prestiges", player.PrestigesDone.Value.ToString() );
        p.Add("Lifetime_Gems", player.LifetimeGems.Value.ToString());
        p.Add("Max_Level", player.MaxLevelAchieved.Value.ToString());
        // Exponents below 0 are reported as 0.
        p.Add("Lifetime_Money_Exponent", Mathf.Max(player.LifetimeLikes.Value.exponent, 0).ToString());
        p.Add("Max_Plots_Opened", game.MostAgentsUnlocked.Value.ToString());
        // Ticks are turned into minutes and truncated by the int cast: 150 seconds gives 2.5 and
        // is reported as 2.
        p.Add("Minutes_In_Lifetime", ((int)TimeSpan.FromTicks(sessionService.TicksPlayedInLifetime()).TotalMinutes).ToString());
        p.Add("Minutes_In_Session", ((int)TimeSpan.FromTicks(sessionService.TicksInCurrentSession()).TotalMinutes).ToString());
        p.Add("Followers", player.Followers.ToString());
        p.Add("Clothes_Owned", player.OwnedItems.Count.ToString());
    }
}
