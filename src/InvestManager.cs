using Big;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// An agent's invest button: buys the slot's next investment level for its current price in
/// coins, while the slot is unlocked.
/// </summary>
public class InvestManager : SlotSpecificManager
{
	[SerializeField] Button InvestButton;
	[SerializeField] Text PriceText;

	protected override void bindSubscriptions()
	{
		economyRunner.CurrentInvestPrice.Select(p => BigString.ToString(p, 2)).SubscribeToText(PriceText).AddTo(this);
		myState.Active.SubscribeToInteractable(InvestButton).AddTo(this);
		InvestButton.OnClickAsObservable().Subscribe(_ => Invest()).AddTo(this);
	}

	public void Invest()
	{
		gameService.BuyWithGold(economyRunner.CurrentInvestPrice.Value, "Invest", () => myState.InvestmentLevel.Value++);
	}
}
