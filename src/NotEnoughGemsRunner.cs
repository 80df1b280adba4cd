/*
 * Records the missing gem amount and the menu that was open before switching to the NotEnoughGems
 * menu.
 */
using UnityEngine;
using Zenject;
using UniRx;

public class NotEnoughGemsRunner {
	[Inject]
	private UIState uiState;

	public ReactiveProperty<long> MissingGems = new ReactiveProperty<long>();
	public ReactiveProperty<Menu> PreviousMenu = new ReactiveProperty<Menu>();

	public void NotEnoughGems(long missingAmount){
		MissingGems.Value = missingAmount;
		// The menu must be saved before the switch, or PreviousMenu would hold NotEnoughGems.
		PreviousMenu.Value = uiState.MenuOpen.Value;
		uiState.MenuOpen.Value = Menu.NotEnoughGems;
	}
}
