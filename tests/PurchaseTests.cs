using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

// Gem packs and purchases: NotEnoughGems offers the smallest covering pack, IAPService buys through the
// store stand-in (unpaid unless the test approves), RewardService credits, MainSaver saves.
public class PurchaseTests
{
    /// <summary>
    /// Looks up a named child of the NotEnoughGems menu and returns its Text, so field must match a
    /// child name such as "GemAmount".
    /// </summary>
    static string Offered(string field) =>
        GameHost.Find<NotEnoughGemsManager>().transform.Find(field).GetComponent<Text>().text;

    [Fact]
    public void AWardrobeShortfallOffersAPackAndAnUnpaidQuickBuyCreditsNothing()
    {
        var player = Play.Main();
        var ui = GameHost.Resolve<UIState>();
        var iaps = GameHost.Resolve<IAPService>();
        var notCompleted = new List<IAPTransactionState>();
        iaps.IAPNotCompleted.Subscribe(notCompleted.Add);
        ui.MenuOpen.Value = Menu.Wardrobe;
        player.Gems.Value = 10;
        // A 40-gem item against 10 gems leaves a 30-gem shortfall, which the 20 pack does not
        // cover, so 60 is expected.
        player.Avatar.SelectedItemData.Value = new EquippableItemData("hat_x", EquippableItemType.Hair, "Hat", "Idle", null, new List<string>(), 40);

        GameHost.Find<WardrobeManager>().BuySelectedItem();

        Assert.Equal(Menu.NotEnoughGems, ui.MenuOpen.Value);
        Assert.Equal("60", Offered("GemAmount"));
        Assert.Equal("$0.01", Offered("IAPPrice"));
        Assert.Equal("Fake title for gems_medium", Offered("GemPackName"));

        GameHost.Find<NotEnoughGemsManager>().QuickBuy();
        Assert.Equal(Menu.Wardrobe, ui.MenuOpen.Value);
        // Steps one second in 0.1 s frames so that the store's answer and the not-completed event
        // arrive.
        EngineHost.Run(1f, 0.1f);

        Assert.Equal("gems_medium", notCompleted.Single().Item.ProductID);
        Assert.Equal("quick buy", notCompleted.Single().Source);
        Assert.Equal(10L, player.Gems.Value);
        Assert.Equal(0, player.PurchasesMade.Value);
        var logged = Analytics.Flurry.Instance.LoggedEvents.Single(e => e.EventName == "IAP_Not_Complete");
        Assert.Equal("Fake title for gems_medium", logged.Parameters["Title"]);
        Assert.Empty(EngineHost.Errors);
    }

    [Theory]
    [InlineData(20, "20")]
    [InlineData(90, "150")]     // the 100-gem durable bundle is no gem pack
    [InlineData(401, "400")]    // nothing covers it: the largest pack
    public void QuickBuyOffersTheSmallestPackCoveringTheShortfall(long missing, string offered)
    {
        // The 20 row is met exactly by the 20 pack; 401 is more than any pack holds, so the
        // largest, 400, is offered.
        Play.Main();
        // Opens the menu directly with the shortfall, without a buy that would cause it.
        GameHost.Resolve<NotEnoughGemsRunner>().NotEnoughGems(missing);
        Assert.Equal(offered, Offered("GemAmount"));
    }

    [Fact]
    public void AnApprovedQuickBuyCreditsThePackOnceShowsItsGemsAndSaves()
    {
        var player = Play.Main();
        player.Gems.Value = 5;
        var coins = player.Coins.Value;
        var followers = player.Followers.Value;
        string log = Play.Log(() =>
        {
            // Must come before QuickBuy, so that the purchase QuickBuy starts is the one approved.
            UnityPurchasing.ApproveNextPurchase();
            GameHost.Resolve<NotEnoughGemsRunner>().NotEnoughGems(400);
            GameHost.Find<NotEnoughGemsManager>().QuickBuy();
            EngineHost.Run(2f, 0.1f);
        });
        // 5 starting gems plus the 400 pack offered for a 400 shortfall gives 405. Coins and
        // followers are compared with the values read before the purchase.
        Assert.Equal(405L, player.Gems.Value);
        Assert.Equal(coins + 5000, player.Coins.Value);
        Assert.Equal(followers + 100, player.Followers.Value);
        Assert.Equal(1, player.PurchasesMade.Value);
        Assert.Contains("Saving (iap)", log);
        // The quick buy's gems fly in after the menu has closed.
        Assert.True(AudioController.Instance.Sources.ContainsKey("GemsAppear"));
        Assert.Empty(EngineHost.Errors);
    }

    [Fact]
    public void ADurableBoughtTwiceIsCreditedOnce()
    {
        var player = Play.Main();
        player.Gems.Value = 0;
        var iaps = GameHost.Resolve<IAPService>();
        for (int i = 0; i < 2; i++)
        {
            // Both purchases are approved and complete. The second must add no gems, leaving the
            // 100 from the first, while PurchasesMade still counts both.
            UnityPurchasing.ApproveNextPurchase();
            iaps.BuyIAP(IAPService.Items["starter_bundle"], "test");
            EngineHost.Run(1f, 0.1f);
        }
        Assert.Equal(100L, player.Gems.Value);
        Assert.Equal(new[] { "starter_bundle" }, player.OwnedDurableBundleIDs.ToArray());
        Assert.Equal(2, player.PurchasesMade.Value);
    }
}
