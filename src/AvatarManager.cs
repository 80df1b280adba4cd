using UnityEngine;
using Zenject;

/// <summary>
/// Creates the avatars a screen shows (boss opponents, the superstar) and plays the player
/// avatar's clips.
/// </summary>
public class AvatarManager : MonoBehaviour
{
    [Inject]
    private GameInstantiator instantiator;

    [SerializeField]
    private BossAvatarController bossAvatarPrefab;
    [SerializeField]
    private OtherAvatarController superstarAvatarPrefab;

    /// <summary>
    /// An injected boss avatar wearing avatar, under parent.
    /// </summary>
    public BossAvatarController CreateBossAvatar(Avatar avatar, Transform parent)
    {
        GameObject go = instantiator.Instantiate(bossAvatarPrefab.gameObject);
        go.transform.SetParent(parent, false);
        BossAvatarController boss = go.GetComponent<BossAvatarController>();
        boss.SetAvatar(avatar);
        return boss;
    }

    /// <summary>
    /// An injected superstar avatar under this object.
    /// </summary>
    public OtherAvatarController CreateSuperstarAvatar()
    {
        GameObject go = instantiator.Instantiate(superstarAvatarPrefab.gameObject);
        go.transform.SetParent(transform, false);
        return go.GetComponent<OtherAvatarController>();
    }

    public void TriggerPlayerAvatarClip(string clipName, bool loop)
    {
    }
}
