/*
 * On an Escape key release, while this toggle is on and no listed overlay is active in the
 * hierarchy, closes menus through the UI state. A parent-menu toggle closes its parent menu only
 * when no ordinary menu is open, so one press never closes both levels.
 */
using UnityEngine;
using UnityEngine.UI;
using Zenject;

public class AndroidBackButtonForToggle : MonoBehaviour
{
    [Inject] UIState uiState;
    public Toggle toggle;
    public bool parentMenu;
    public GameObject[] inputBlockedOverlays;

    protected void Update()
    {
        if (!inputBlocked() && Input.GetKeyUp(KeyCode.Escape) && toggle.isOn)
        {
            if (parentMenu)
            {
                if (uiState.MenuOpen.Value == Menu.None)
                {
                    uiState.CloseParentMenu("android_back_button");
                }
            }
            else
            {
                uiState.CloseMenus("android_back_button");
            }
        }
    }

    bool inputBlocked()
    {
        for (int i = 0; i < inputBlockedOverlays.Length; i++)
        {
            if (inputBlockedOverlays[i].activeInHierarchy)
            {
                return true;
            }
        }
        return false;
    }
}
