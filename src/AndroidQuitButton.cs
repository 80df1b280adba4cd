/*
 * Opens the Android quit popup on an Escape key release when neither a menu nor a parent menu is
 * open and no blocking object is active in the hierarchy. Quit passes the exit to the saver's
 * Android quit method.
 */
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using UniRx;
using DG.Tweening;

public class AndroidQuitButton : MonoBehaviour
{
    [Inject] UIState uiState;
    [Inject] MainSaver saver;
    [SerializeField] GameObject[] blockingGameObjects;

    protected void Update()
    {
        if (!inputBlocked() && Input.GetKeyUp(KeyCode.Escape) && uiState.MenuOpen.Value == Menu.None && uiState.ParentMenuOpen.Value == Menu.None)
        {
            uiState.MenuOpen.Value = Menu.AndroidQuitPopup;
        }
    }

    public void Quit()
    {
        saver.QuitApplicationFromAndroidQuitMenu();
    }

    bool inputBlocked()
    {
        for (int i = 0; i < blockingGameObjects.Length; i++)
        {
            if (blockingGameObjects[i].activeInHierarchy)
            {
                return true;
            }
        }
        return false;
    }
}
