/*
 * A map location entry that MapManager creates and then configures once through SetupItem, which
 * binds each of its visual parts to reactive state. The item counts as unlocked once the player's
 * follower count reaches the required number. The locked and unlocked visuals, the button and the
 * tier-requirement node all follow that flag. Selection is shared through the map service's
 * SelectedLocation, so turning one item's toggle on turns the others off. Every subscription is
 * tied to this component with AddTo.
 */
using System.Linq;
using Doozy.Engine.UI;
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using UniRx;

public class LocationItem : MonoBehaviour {

	[Inject]
    MapService map;
    [Inject]
    GameInstantiator instantiator;

	[SerializeField]
	GameObject UnpressedLocked;
	[SerializeField]
	GameObject UnpressedUnlocked;
	[SerializeField]
	GameObject PressedLocked;
	[SerializeField]
	GameObject PressedUnlocked;
	[SerializeField]
	Button Button;
	[SerializeField]
	GameObject TierReqNode;
	[SerializeField]
	Text LocationName;
	[SerializeField]
	GameObject YouAreHereBadge;
	[SerializeField]
	UnityEngine.UI.Toggle LocationItemToggle;
	[SerializeField]
	GameObject NewBadge;
	[SerializeField]
	GameObject SuperStarNode;

	PlayerData player;
	UIState uiState;
    GameObject m_unlocksAtImg;

    string locationID;
    ReactiveProperty<bool> unlocked;

	public void SetupItem(PlayerData pd, UIState us, string locID, long req, string localizedName) {

		player = pd;
		uiState = us;
		locationID = locID;
		LocationName.text = localizedName;
		// This is recomputed on each Followers value. For example, with req 1000, 999 followers
		// gives false and 1000 gives true.
		unlocked = (from f in pd.Followers select f >= req).ToReactiveProperty().AddTo(this);

		(from u in unlocked select !u).SubscribeToActive(UnpressedLocked).AddTo(this);
		(from u in unlocked select !u).SubscribeToActive(PressedLocked).AddTo(this);
		unlocked.SubscribeToActive(UnpressedUnlocked).AddTo(this);
		unlocked.SubscribeToActive(PressedUnlocked).AddTo(this);
		unlocked.SubscribeToActive(Button.gameObject).AddTo(this);
		(from u in unlocked select !u).SubscribeToActive(TierReqNode).AddTo(this);

		(from u in unlocked where !u select u).Take(1).Subscribe(_ => {
		    // This runs only once, the first time the item is seen locked, so at most one tier
		    // image is created under TierReqNode. A location with no unlock entry gets no image.
		    var unlockLoc =
		         (from l in map.LocationUnlocks
                 where l.Location == locID
                 select l).FirstOrDefault();

		    if (unlockLoc != null) {
		        var tierReq = unlockLoc.TierReq;

		        m_unlocksAtImg = instantiator.Instantiate("FameTiers/FameTier_" + tierReq);
		        m_unlocksAtImg.transform.SetParent(TierReqNode.transform, false);
		    }
		}).AddTo(this);

		(from u in unlocked.Skip(1) where u select u).Subscribe(_ => {
			// Skip(1) ignores the value present at setup, so the badge appears only when the
			// location unlocks while this item exists.
			NewBadge.SetActive(true);
		}).AddTo(this);

		// The badge shows at the player's current location, except while the PrestigeGoLive menu
		// is open.
		player.Location.Select(l => l == locationID).CombineLatest(uiState.MenuOpen, (locMatches, menu) => locMatches && menu != Menu.PrestigeGoLive).SubscribeToActive(YouAreHereBadge).AddTo(this);
		// When another location is selected, this item turns its own toggle off, leaving one
		// selection.
		map.SelectedLocation.Where(l => l != locationID && LocationItemToggle.isOn).Subscribe(_ => LocationItemToggle.isOn = false).AddTo(this);
		map.NextSuperStarLocation.Select(location => location == locationID).SubscribeToActive(SuperStarNode).AddTo(this);

		// Forcing the notify makes selecting an already selected location still reach the
		// subscribers.
		LocationItemToggle.OnValueChangedAsObservable().Where(ison => ison).Subscribe(_ => map.SelectedLocation.SetValueAndForceNotify(locationID)).AddTo(this);

		// Presses on a locked item are ignored.
		Button.ButtonDownsOrEnters().Where(_ => unlocked.Value).Subscribe(_ => ButtonClicked()).AddTo(this);

		// Leaving the Map parent menu clears the selection.
		uiState.ParentMenuOpen.Pairwise().Where(m => m.Previous == Menu.Map).Subscribe(_ => LocationItemToggle.isOn = false).AddTo(this);

		// During the ride cooldown, only the player's current location stays pressable.
		map.RideCooldownOn
			.CombineLatest(player.Location, (cd, l) => !cd || l == locationID)
			.SubscribeToInteractable(Button)
			.AddTo(this);
	}

	void ButtonClicked() {
		map.SelectedLocation.SetValueAndForceNotify(locationID);
		NewBadge.SetActive(false);
		map.SetNewLocation();
	}
}
