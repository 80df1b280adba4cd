/*
 * Builds the leaderboard avatar popup for one platform player. Setup looks the player up by id,
 * shows their display name and spawns a gender-specific avatar prefab as a child. It then sizes,
 * places and dresses that avatar through its OtherAvatarController and applies the inspector's
 * sorting settings to its renderers. Finally it advances the Spine skeleton by hand.
 */
using Zenject;
using UnityEngine;
using Spine.Unity;
using UnityEngine.Rendering;
using UnityEngine.Events;
using UniRx;
using UnityEngine.UI;
using DG.Tweening;

public class LeaderboardContainer : MonoBehaviour {
    
    [SerializeField]
    private string introAnimation;
    
    [SerializeField]
    private string loopAnimation;
    
    [SerializeField]
    private string sortingLayerName;
    
    [SerializeField]
    private int sortingOrder;
    
    [SerializeField]
    private Color tint = Color.clear;
    
    [SerializeField]
    private GameObject femaleNpcPrefab;
    
    [SerializeField]
    private GameObject maleNpcPrefab;
    
    [SerializeField]
    private Text playerNameText;

    [Inject]
    private GameInstantiator instantiator;
    
    [Inject]
    private SocialPlatformService platformService;

    /// <summary>
    /// Fixed local scale and offset for the spawned avatar. The avatar is parented with
    /// worldPositionStays false, so these values are relative to this container.
    /// </summary>
    Vector3 scale = new Vector3(90f, 90f, 1f);
    Vector3 position = new Vector3(0f, -350f, 0f);
    
    private string playerID;
    private Avatar avatar;
    
    public void Setup(string lbID) {
        PlatformPlayer player = platformService.AvailablePlayers[lbID];
        playerID = lbID;
        avatar = player.avatar;
        playerNameText.text = avatar.DisplayName.Value;
        
        // Any gender other than FEMALE falls through to the male prefab.
        GameObject prefab = (avatar.gender == Avatar.Gender.FEMALE ? femaleNpcPrefab : maleNpcPrefab);
        GameObject go = instantiator.Instantiate(prefab);
        go.transform.SetParent(transform, false);
        // Moves only the root object onto the UI layer; child objects keep whatever layer the
        // prefab gives them.
        go.layer = LayerMask.NameToLayer("UI");

        go.transform.localScale = scale;
        go.transform.localPosition = position;

        OtherAvatarController c = go.GetComponent<OtherAvatarController>();
        c.SetAvatar(avatar, true, false, tint);
        c.SetIntroAndLoopAnimations(introAnimation, loopAnimation);

        MeshRenderer mr = go.GetComponent<MeshRenderer>();
        SortingGroup sg = go.GetComponent<SortingGroup>();

        // The MeshRenderer and the SortingGroup both get the same layer, so the skeleton sorts as
        // one unit.
        if (sortingLayerName != null) {
            mr.sortingLayerName = sortingLayerName;
            sg.sortingLayerName = sortingLayerName;
        }
        
        // Zero means the prefab's own sorting order is left in place, so an explicit order of 0
        // cannot be forced from here.
        if (sortingOrder != 0) {
            mr.sortingOrder = sortingOrder;
            sg.sortingOrder = sortingOrder;
        }

        // Running a zero-time Update followed by LateUpdate applies the animations set above to
        // the skeleton's mesh at once, before the avatar's first regular frame.
        SkeletonAnimation sk = go.GetComponent<SkeletonAnimation>();
        sk.Update(0);
        sk.LateUpdate();
    }
}
