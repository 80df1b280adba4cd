/*
 * Replays a non-looping Spine entry animation on track 0 each time the object is enabled. The flag
 * skips the first OnEnable, leaving Start to play it once.
 */
using UnityEngine;
using Spine.Unity;

public class SpineEntryAnimationOnEnable : MonoBehaviour 
{
	public string entryAnimation;
	public SkeletonGraphic animator;
	private bool initialized = false;


	private void Start () 
	{
		TriggerAnimation();
	}

	private void OnEnable()
	{
		if(initialized)
		{
			TriggerAnimation();
		}
	}

	private void TriggerAnimation()
	{
		initialized = true;
		animator.AnimationState.SetAnimation(0, entryAnimation, false);
		animator.Update(0);
		animator.LateUpdate();
	}
}
