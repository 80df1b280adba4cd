/*
 * Spawns an NPC avatar under this transform when the scene starts. The avatar is either the
 * player's own avatar or one built from a named NPC entry. It then forces Spine to pose and build
 * the mesh at once.
 */
using System.Collections.Generic;
using UnityEngine;
using Zenject;

public class NpcContainer : MonoBehaviour
{
	[Inject]
	private PlayerData player;

	[Inject]
	private GameInstantiator instantiator;

	[Inject]
	private AvatarAssetManager avatarAssetManager;

	[SerializeField]
	private bool uiNpc;

	[SerializeField]
	private string npcName;

	[SerializeField]
	private Color tint = Color.clear;

	[SerializeField]
	private string introAnimation;

	[SerializeField]
	private string loopAnimation;

	[SerializeField]
	private string sortingLayerName;

	[SerializeField]
	private int sortingOrder;

	public const string NPC_SELF = "self";

	private Avatar avatar;

	private OtherAvatarController npcController;

	private void Start()
	{
		// The lowercased comparison lets "Self" or "SELF" also pick the player's avatar.
		if (npcName.ToLowerInvariant() == "self")
		{
			avatar = player.Avatar;
		}
		else
		{
			avatar = NpcParser.NpcToAvatar(avatarAssetManager.Npcs[npcName]);
		}
		npcController = avatarAssetManager.GetNpcAvatar(avatar, uiNpc, sortingLayerName, sortingOrder, base.transform, introAnimation, loopAnimation, tint);
		Spine.Unity.SkeletonAnimation skeletonAnimation = npcController.gameObject.GetComponent<Spine.Unity.SkeletonAnimation>();
		// Update(0f) applies the current animation state without advancing time. LateUpdate then
		// builds the mesh, so the first rendered frame is already posed.
		skeletonAnimation.Update(0f);
		skeletonAnimation.LateUpdate();
	}

	private Npc AvatarToNpc(Avatar avatar)
	{
		// The item dictionary is copied, so later changes to the NPC's items leave the avatar's
		// equipped items alone.
		return new Npc(avatar.DisplayName.Value, avatar.gender, avatar.skinColor, new Dictionary<EquippableItemType, string>(avatar.EquippedItems));
	}
}
