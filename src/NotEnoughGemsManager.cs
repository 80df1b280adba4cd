/*
 * Backs the not-enough-gems menu. When NotEnoughGemsRunner reports a shortfall, it picks a gem IAP
 * pack to suggest and fills in its texts. QuickBuy buys that pack and returns to the menu saved by
 * the runner. A completed quick buy of that pack plays sounds and spawns gem flights over 50
 * frames.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Zenject;
using UniRx;

public class NotEnoughGemsManager : MonoBehaviour
{
	[Inject]
    private IAPService IAPs;
    [Inject]
    private NotEnoughGemsRunner Runner;
	[Inject]
	private LocalizationService Localization;
	[Inject]
	private UIState uiState;

    [SerializeField]
    private Text GemAmount;
    [SerializeField]
    private Text IAPPrice;
    [SerializeField]
    private Text GemPackName;
    [SerializeField]
    private SlerpManager GemSlerp;

    private IAPItem QuickBuyItem;

    protected void Start()
    {
		Runner.MissingGems.Subscribe(missing => SetupBestGemPackIAP(missing)).AddTo(this);
		// Gem effects play only for a completed quick buy of the suggested pack; the menu has closed
		// by then.
		IAPs.IAPCompleted.Where(compl => compl.Source == "quick buy").Where(compl=> compl.Item.ProductID == QuickBuyItem.ProductID)
			.Subscribe(_ => SlerpSomeGems()).AddTo(this);
    }

    private void SlerpSomeGems()
    {
        AudioController.Instance.QueueEvent(
            new AudioEvent("PurchaseComplete", AUDIOEVENTACTION.Play));
        AudioController.Instance.QueueEvent(
            new AudioEvent("GemsAppear", AUDIOEVENTACTION.Play));
        // Sends one gem toward the HUD on each of 50 frames.
        Observable.IntervalFrame(1)
			.Take(50).Subscribe(_ => GemSlerp.SlerpFromHud(gameObject.transform.position)).AddTo(this);
    }

    private void SetupBestGemPackIAP(long missingGems)
    {
        // Reset so that no stale pack remains when no gem item exists.
        QuickBuyItem = null;
        foreach (var item in IAPService.Items)
        {
            if (item.Value.IAPType != IAPType.gems)
            {
                continue;
            }
            // Takes the first gem pack, then switches to a smaller pack that still covers the
            // shortage, or to a larger pack while the current one falls short. With 120 missing
            // and packs of 100, 500 and 1200 in that order, the result is 500, but it depends on
            // the iteration order of Items.
            if (QuickBuyItem == null ||
                (item.Value.Reward.Amount >= missingGems &&
                 item.Value.Reward.IntAmount() < QuickBuyItem.Reward.IntAmount()) ||
                (missingGems > QuickBuyItem.Reward.Amount && item.Value.Reward.Amount > QuickBuyItem.Reward.Amount))
            {
                QuickBuyItem = item.Value;
            }
        }
        if (QuickBuyItem == null)
        {
            return;
        }

        GemAmount.text = QuickBuyItem.Reward.Amount.ToString();
        // This default price stays until store data is applied, which happens here only if the
        // data was already fetched.
        IAPPrice.text = Localization.Text("IapItem.DefaultPrice.Text");
        GemPackName.text = Localization.Text(QuickBuyItem.Name);

        if (IAPs.ProductDataFetched.Value)
        {
            SetIAPTextsWithStoreData();
        }
    }

    private void SetIAPTextsWithStoreData()
    {
        // Store title and price override the local texts only when their keys are present.
        var storeData = QuickBuyItem.asDictionary();
        if (storeData.ContainsKey("Title"))
        {
            GemPackName.text = storeData["Title"];
        }
        if (storeData.ContainsKey("Price"))
        {
            IAPPrice.text = storeData["Price"];
        }
    }

    public void QuickBuy()
    {
        if (QuickBuyItem == null)
        {
            return;
        }
        IAPs.BuyIAP(QuickBuyItem, "quick buy");
		// Returns to the menu that NotEnoughGemsRunner saved.
		uiState.MenuOpen.Value = Runner.PreviousMenu.Value;
    }
}
