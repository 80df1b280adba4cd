using System.Collections.Generic;

/// <summary>
/// A store product: what it is and gives. Title and Price are the store's texts, null until the
/// store's product data has arrived.
/// </summary>
public class IAPItem
{
    public string ProductID;
    public IAPType IAPType;
    public string Name;
    public Reward Reward;
    public Reward[] ExtraRewards = new Reward[0];
    public string Title;
    public string Price;

    public Dictionary<string, string> asDictionary()
    {
        var d = new Dictionary<string, string>
        {
            { "ProductID", ProductID },
            { "IAPType", IAPType.ToString() },
            { "Name", Name }
        };
        if (Title != null) d.Add("Title", Title);
        if (Price != null) d.Add("Price", Price);
        return d;
    }
}
