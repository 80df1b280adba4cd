/// <summary>
/// Wardrobe category of an item; None (the default) means no category.
/// </summary>
public enum EquippableItemType
{
    None = 0,
    Hair,
    Shirt,
    Jacket,
    Pants,
    Shoes,
    Accessories,
    Outfit
}
