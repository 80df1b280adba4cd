using System;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine.Purchasing;
using Zenject;

/// <summary>
/// In-app purchases: the products by product id, buying one, and the purchase's progress.
/// </summary>
public class IAPService : IInitializable, IStoreListener
{
    public static Dictionary<string, IAPItem> Items = new Dictionary<string, IAPItem>();

    public Subject<IAPTransactionState> IAPStarted = new Subject<IAPTransactionState>();
    public Subject<IAPTransactionState> IAPCompleted = new Subject<IAPTransactionState>();
    public Subject<IAPTransactionState> IAPNotCompleted = new Subject<IAPTransactionState>();
    public Subject<IAPTransactionState> IAPValidated = new Subject<IAPTransactionState>();

    /// <summary>
    /// True once the store's product data (titles, prices) has arrived.
    /// </summary>
    public ReactiveProperty<bool> ProductDataFetched = new ReactiveProperty<bool>(false);

    private IStoreController store;
    private readonly List<IAPTransactionState> pending = new List<IAPTransactionState>();

    /// <summary>
    /// Reads the products table (ProductID, IAPType, Name, Reward, ExtraRewards as comma-separated
    /// rewards) and starts the store with its product ids.
    /// </summary>
    public void Initialize()
    {
        Items = TSVParser.parser.parseResource("iap_items").Skip(1).Select(line => new IAPItem
        {
            ProductID = line.asString(0, line.toError<string>()),
            IAPType = line.asEnum(1, line.toError<IAPType>()),
            Name = line.asString(2, line.toError<string>()),
            Reward = Reward.parseReward(line.asString(3, line.toError<string>())),
            ExtraRewards = line.asString(4, _ => "").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(Reward.parseReward).ToArray()
        }).ToDictionary(item => item.ProductID);

        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
        foreach (var item in Items.Values)
        {
            builder.AddProduct(item.ProductID, item.IAPType == IAPType.durable ? ProductType.NonConsumable : ProductType.Consumable);
        }
        UnityPurchasing.Initialize(this, builder);
    }

    /// <summary>
    /// Started is published at once; the store answers later with Completed (then Validated when it
    /// brings a receipt) or NotCompleted. Before the store is ready the purchase is not completed.
    /// </summary>
    public void BuyIAP(IAPItem item, string source)
    {
        var state = new IAPTransactionState(item, source);
        IAPStarted.OnNext(state);
        if (store == null)
        {
            IAPNotCompleted.OnNext(state);
            return;
        }
        pending.Add(state);
        store.InitiatePurchase(store.products.WithID(item.ProductID));
    }

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        store = controller;
        foreach (var item in Items.Values)
        {
            var product = controller.products.WithID(item.ProductID);
            item.Title = product.metadata.localizedTitle;
            item.Price = product.metadata.localizedPriceString;
        }
        ProductDataFetched.Value = true;
    }

    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
    {
        var state = Answered(e.purchasedProduct);
        IAPCompleted.OnNext(state);
        if (e.purchasedProduct.hasReceipt)
        {
            IAPValidated.OnNext(state);
        }
        return PurchaseProcessingResult.Complete;
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason reason)
    {
        IAPNotCompleted.OnNext(Answered(product));
    }

    private IAPTransactionState Answered(Product product)
    {
        var state = pending.First(s => s.Item.ProductID == product.definition.id);
        pending.Remove(state);
        return state;
    }
}
