using Zenject;
using UnityEngine;

/// <summary>
/// Keeps at most one avatar popup alive; a new request replaces the previous one rather than
/// stacking.
/// </summary>
public class LeaderboardAvatarPopupManager : MonoBehaviour {

    [Inject]
    private GameInstantiator instantiator;
    [SerializeField]
    private GameObject avatarPopupControllerPrefab;
    [SerializeField]
    private Transform avatarPopupControllerNode; 

    /// <summary>
    /// in memory reference to a pre-instatiated cosmetic just so we can remove it when the user clicks another before 
    /// the last request has been completed
    /// </summary>
    private GameObject currentAvatar = null;

    public void SetupForAvatar(string avatarId) {
        // Removing the old avatar first means a click that arrives before the last setup finished
        // never leaves two popups.
        if (currentAvatar != null) RXExt.DestroyAndNotify(currentAvatar.gameObject);

        currentAvatar = instantiator.Instantiate(avatarPopupControllerPrefab);
        currentAvatar.transform.SetParent(avatarPopupControllerNode, false);
        // First sibling puts the avatar behind the node's other children, so they draw over it.
        currentAvatar.transform.SetAsFirstSibling();

        LeaderboardContainer lbc = currentAvatar.GetComponent<LeaderboardContainer>();
        lbc.Setup(avatarId);
    }
}
