/*
 * Opens a notification-permission popup in response to the player's progress counters, and the
 * player's notification choice toggles a separate button. When the popup opens over a menu, it
 * records that menu and sets the open menu to none. Requesting permission or closing the popup
 * restores the recorded menu, so each show is paired with one restore through the shared
 * m_menuToRestore field. Every subscription is tied to this component's lifetime through
 * AddTo(this).
 */
using UniRx;
using UnityEngine;
using Zenject;

// controls opening/closing the notification popup on main menu
public class NotificationManager : MonoBehaviour {
    [Inject] private NotificationService notifService;
    [Inject] private PlayerData player;
    [Inject] private GameSettings settings;
    [Inject] private UIState uiState;

    [SerializeField] private GameObject NotifyCatButton;
    [SerializeField] private GameObject NotificationMenu;

    /// <summary>
    /// Holds the menu hidden by the last popup; Menu.None means there is nothing to restore.
    /// </summary>
    private Menu m_menuToRestore;

    void Start() {
        // After this line the decision is true, so the button is hidden and both popup filters,
        // which require an undecided player, reject values for as long as it stays true.
        if (!player.NotificationDecision.Value)
            player.NotificationDecision.Value = true;

        // A ReactiveProperty sends its current value on subscribe, so the button's state is set at
        // once and then again on every change.
        player.NotificationDecision.Subscribe(decidedOnNotifications => {
            NotifyCatButton.SetActive(!decidedOnNotifications);
        }).AddTo(this);

        // show popup upon first upgrade
        player.LifetimeCats.CombineLatest(player.LifetimeRides, (c, r) => c + r)
            .Skip(1)
            .Where(catsAndRides => !player.NotificationDecision.Value)
            .Where(catsAndRides => catsAndRides >= 1)
            .Where(catsAndRides => (catsAndRides-1) % settings.DelayInAdsForNotificationPermission == 0)
            .Subscribe(_ => showNotificationPopup()).AddTo(this);

        // show popup for review
        player.LifetimeAgentsUnlocked.Skip(1)
            .Where(lta => !player.NotificationDecision.Value)
            .Where(lta => lta >= (settings.FirstUnlockNumberForReview + 2))
            .Where(lta => (lta - (settings.FirstUnlockNumberForReview + 2)) % (settings.DelayInUnlocksForReview + 2) == 0)
            .Subscribe(_ => showNotificationPopup()).AddTo(this);
    }

    /// <summary>
    /// The menu saved by showNotificationPopup is reopened after the permission request is handed
    /// to the service.
    /// </summary>
    public void RequestPermissionForNotifications() {
        notifService.RequestPermissionForNotifications();
        RestoreMenu();
    }

    public void CloseNotificationPopup() {
        NotificationMenu.SetActive(false);
        RestoreMenu();
    }

    private void RestoreMenu() {
        // A popup shown with no menu open saved nothing, so MenuOpen is left unchanged here.
        if (m_menuToRestore != Menu.None)
            uiState.MenuOpen.Value = m_menuToRestore;

        // Clearing the field means a second close or request cannot reopen a stale menu.
        m_menuToRestore = Menu.None;
    }

    private void showNotificationPopup() {
        // If no menu is open, the earlier saved value is kept rather than overwritten with none.
        if (uiState.MenuOpen.Value != Menu.None) {
            m_menuToRestore = uiState.MenuOpen.Value;
            uiState.MenuOpen.Value = Menu.None;
        }

        NotificationMenu.SetActive(true);
    }
}
