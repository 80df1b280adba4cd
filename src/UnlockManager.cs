using Big;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// An agent's unlock button: buys the locked slot for its unlock price in coins.
/// </summary>
public class UnlockManager : SlotSpecificManager
{
	[SerializeField] Button UnlockButton;
	[SerializeField] Text PriceText;

	protected override void bindSubscriptions()
	{
		PriceText.text = BigString.ToString(economyRunner.UnlockPrice, 2);
		myState.Active.Select(a => !a).SubscribeToInteractable(UnlockButton).AddTo(this);
		UnlockButton.OnClickAsObservable().Subscribe(_ => Unlock()).AddTo(this);
	}

	public void Unlock()
	{
		gameService.BuyWithGold(economyRunner.UnlockPrice, "Unlock", economyRunner.UnlockSlot);
	}
}
