/*
 * Shows this icon only while the player's mega reward step has reached the step passed to Init.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;

public class MegaRewardStepIcon : MonoBehaviour
{
	private int step;
	private PlayerData player;

	public void Init(int s, PlayerData pd){
		step = s;
		player = pd;
		player.PlayerGoalsMegaRewardStep.Select(currentStep => currentStep >= step)
			.SubscribeToActive(gameObject)
			.AddTo(this);
	}
}
