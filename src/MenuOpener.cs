/*
 * Toggles this GameObject from UIState's open menu, active when it matches the listed menus, with
 * activeWhenOpen inverting that.
 */
using System.Linq;
using System.Collections.Generic;
using Zenject;
using UnityEngine;
using UniRx;

public class MenuOpener : MonoBehaviour {

	[Inject]
	private UIState uiState;

	public Menu[] menus;
	public bool activeWhenOpen = true;

	[Inject]
	private void Init(){
		HashSet<Menu> menuSet = menus.ToSet();

		// Parent menus other than None are reported as setup errors.
		for (int c = 0; c < menus.Count(); c++) {
			if(menus[c].isParentMenu() && menus[c] != Menu.None){
				Debug.LogError("Using ParentMenu " + menus[c].ToString() + " in gameObject " + gameObject.name);
			}
		}

		// When None is the only listed menu, the object also requires that no parent menu is open.
		if(menuSet.Count == 1 && menuSet.Contains(Menu.None)){
			uiState.MenuOpen.Select(m => menuSet.Contains(m))
				.CombineLatest(uiState.ParentMenuOpen, (a, b) => (a && b == Menu.None) == activeWhenOpen)
				.DistinctUntilChanged().TakeUntilDestroy(this).SubscribeToActive (gameObject);
		}
		else {
			uiState.MenuOpen.Select(m => menuSet.Contains(m) == activeWhenOpen).DistinctUntilChanged().TakeUntilDestroy(this).SubscribeToActive (gameObject);
		}
	}
}
