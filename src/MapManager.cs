/*
 * Builds the map screen. At Start it creates a LocationItem prefab for each Nightclub and Gym
 * location that has an unlock entry. Each item is placed under the scene transform that shares its
 * name. Each item's follower requirement is the Limit of the leaderboard tier given by the entry's
 * TierReq. The ride-cooldown indicators follow the map service, and OrderRide shows an ad at the
 * map placement.
 */
using System.Linq;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Advertisements;
using Zenject;
using Doozy.Engine.UI;

public class MapManager : MonoBehaviour {

    [Inject]
    MapService map;
    [Inject]
    GameInstantiator instantiator;
    [Inject]
    LocalizationService locService;
    [Inject]
    FollowersLeaderboardService leaderboardService;
    [Inject]
    PlayerData player;
    [Inject]
    UIState uiState;
    [Inject]
    AdService ads;

	[SerializeField]
	Transform LocationsParentNode;

	[SerializeField]
	Text RideCooldownText;
	[SerializeField]
	GameObject RideAvailableNow;
	[SerializeField]
	GameObject RideNotAvailable;
	[SerializeField]
	GameObject OrderRideButton;

	void Start () {
		InstantiateLocationItems();

		(from isOn in map.RideCooldownOn select !isOn).SubscribeToActive(RideAvailableNow).AddTo(this);
		map.RideCooldownOn.SubscribeToActive(RideNotAvailable).AddTo(this);
		map.TimerText.SubscribeToText(RideCooldownText).AddTo(this);
		map.RideCooldownOn.SubscribeToActive(OrderRideButton).AddTo(this);
	}

	void InstantiateLocationItems() {
		// GetComponentsInChildren also returns LocationsParentNode itself. ToDictionary throws on
		// duplicate names, so every transform under it needs a unique name.
		var allLocationTransforms = LocationsParentNode.GetComponentsInChildren<Transform>();
		var locationTransformsMap = allLocationTransforms.ToDictionary(l => l.name, l => l);

		string locationBase = "Nightclub";
		string locationID = locationBase + "_" + 1;
		// i runs from 1 to 3, giving Nightclub_1 to Nightclub_3. The value set just above is
		// overwritten on the first pass.
		for (int i = 1; i < 4; i++) {
			locationID = locationBase + "_" + i;
            var unlockData =
				(from l in map.LocationUnlocks
				  where l.Location == locationID
				  select l).FirstOrDefault();

            if (unlockData != null) {
			    var unlockTier = leaderboardService.GetLeaderboardTier(unlockData.TierReq);
			    int followersReq = unlockTier.Limit;

		        // The prefab at Locations/<id> must hold a LocationItem component, or the next
		        // call fails.
		        GameObject locationItem = instantiator.Instantiate("Locations/" + locationID);
				string localizedLocation = locService.Text(unlockData.LocKey);
				locationItem.GetComponent<LocationItem>().SetupItem(player, uiState, locationID, followersReq, localizedLocation);

				// The lookup throws if no transform under LocationsParentNode has the location's
				// name.
				var parentLocation = locationTransformsMap[locationID];

				// Passing false keeps the prefab's local layout relative to its anchor, not its
				// world position.
				locationItem.transform.SetParent(parentLocation, false);
            }
		}

		locationBase = "Gym";
		locationID = locationBase + "_" + 1;
		// i runs from 1 to 4, giving Gym_1 to Gym_4.
		for (int i = 1; i < 5; i++) {
			locationID = locationBase + "_" + i;
            var unlockData =
				(from l in map.LocationUnlocks
				 where l.Location == locationID
				 select l).FirstOrDefault();

            if (unlockData != null) {
			    var unlockTier = leaderboardService.GetLeaderboardTier(unlockData.TierReq);
			    int followersReq = unlockTier.Limit;

			    GameObject locationItem = instantiator.Instantiate("Locations/" + locationID);
				string localizedLocation = locService.Text(unlockData.LocKey);
				locationItem.GetComponent<LocationItem>().SetupItem(player, uiState, locationID, followersReq, localizedLocation);

			    var parentLocation = locationTransformsMap[locationID];

			    locationItem.transform.SetParent(parentLocation, false);
            }
		}
	}

	public void OrderRide() {
		ads.ShowAd(AdPlacement.map);
	}
}
