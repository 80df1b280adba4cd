/*
 * Activates or deactivates this GameObject whenever the parent menu changes, by checking whether
 * it appears among the listed parent menus. activeWhenOpen inverts that check.
 */
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;
using Zenject;

// Watches the ParentMenuOpen state and triggers this GameObject's active status
public class ParentMenuOpener : MonoBehaviour {
    [Inject] private UIState uiState;

    public bool activeWhenOpen = true;

    public Menu[] menus;

    [Inject]
    void Init() {
        // Entries that fail MenuExt.isParentMenu are dropped, so they never match.
        HashSet<Menu> menuSet = menus.Where(MenuExt.isParentMenu).ToSet();

        // DistinctUntilChanged stops repeated SetActive calls when the result stays the same.
        uiState.ParentMenuOpen
               .Select(m => menuSet.Contains(m) == activeWhenOpen)
               .TakeUntilDestroy(this)
               .DistinctUntilChanged()
               .SubscribeToActive(gameObject);
    }
}
