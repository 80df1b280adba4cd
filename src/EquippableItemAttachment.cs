/*
 * Base for an item's attachment, holding its id, the skeleton slot it fills, its custom colours
 * and a colour-linked flag.
 */
using UnityEngine;

public abstract class EquippableItemAttachment
{
    public string id;

    public string slot;

    public CustomColors customColors;

    public bool colorLinked;

    public EquippableItemAttachment(string id, string slot, bool colorLinked, CustomColors customColors)
    {
        this.id = id;
        this.slot = slot;
        this.customColors = customColors;
        this.colorLinked = colorLinked;
    }
}
