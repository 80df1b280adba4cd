using System.Collections.Generic;

/// <summary>
/// A purchase under way: the product, and where in the game it was bought from.
/// </summary>
public class IAPTransactionState
{
    public IAPItem Item;
    public string Source;

    public IAPTransactionState(IAPItem item, string source = null)
    {
        Item = item;
        Source = source;
    }

    public Dictionary<string, string> asDictionary()
    {
        var d = Item.asDictionary();
        if (Source != null) d.Add("Source", Source);
        return d;
    }
}
