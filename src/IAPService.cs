using System.Collections.Generic;
using UniRx;

/// <summary>
/// In-app purchases: the products by product id, buying one, and the purchase's progress.
/// </summary>
public class IAPService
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

    public void BuyIAP(IAPItem item, string source)
    {
    }
}
