/// <summary>
/// A consumable is credited on every purchase, a durable once; gem packs are consumables.
/// </summary>
public enum IAPType
{
    consumable,
    durable,
    gems = consumable
}
