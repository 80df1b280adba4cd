/*
 * Binds an avatar to a Spine skeleton, with an optional tint and stencil materials. An avatar with
 * no equipped items gets a random look.
 */
using System.Linq;
using UnityEngine;

public class OtherAvatarController : AbstractAvatarController
{
	public void SetAvatar(Avatar avatar, bool useStencil, bool superstar, Color? tint = default(Color?))
	{
		if (tint.HasValue)
		{
			globalTint = tint.Value;
		}
		if (useStencil)
		{
			avatarAssetManager.SetupStencilMaterialOverrides(skeletonRenderer);
		}
		else
		{
			// Without a stencil, any custom material overrides left from earlier use are removed.
			skeletonRenderer.CustomMaterialOverride.Clear();
		}
		BindToAvatar(avatar, animateFlip: true, useStencil);
		if (avatar.EquippedItems.Count() == 0)
		{
			RandomizeAvatar(true);
		}
	}

	public void TriggerAnimation(string clipName, bool loop = false)
	{
		// A looping clip asks for int.MaxValue plays; otherwise it plays once.
		animationController.PlayClip(clipName, loop ? int.MaxValue : 1, 0f, true);
	}
}
