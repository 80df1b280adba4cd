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
    [Inject]
    private SocialPlatformService socialPlatformService;

    [SerializeField]
    private BossAvatarController bossAvatarPrefab;
    [SerializeField]
    private OtherAvatarController superstarAvatarPrefab;
    [SerializeField]
    private OtherAvatarController playerAvatar;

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
    /// An injected superstar avatar, wearing the superstar's look, under this object.
    /// </summary>
    public OtherAvatarController CreateSuperstarAvatar()
    {
        GameObject go = instantiator.Instantiate(superstarAvatarPrefab.gameObject);
        go.transform.SetParent(transform, false);
        OtherAvatarController superstar = go.GetComponent<OtherAvatarController>();
        superstar.SetAvatar(socialPlatformService.GetSuperstarAvatar(), false, true);
        return superstar;
    }

    /// <summary>
    /// Plays clipName on the player's avatar, looping or once.
    /// </summary>
    public void TriggerPlayerAvatarClip(string clipName, bool loop)
    {
        playerAvatar.TriggerAnimation(clipName, loop);
    }
}
