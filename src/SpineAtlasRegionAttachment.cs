/*
 * Stores the atlas region name and the atlas that holds it; id, slot, colour link and colours go
 * to the base class.
 */
using UnityEngine;

/**
 * Attachment for skins using atlas regions.
 */
public class SpineAtlasRegionAttachment : EquippableItemAttachment
{
    public const string KEEP_REGION = "_keep";

    public string region;
    public string atlas;

    public SpineAtlasRegionAttachment(string id, string slot, string region, string atlas, bool colorLinked,
        CustomColors customColors)
        : base(id, slot, colorLinked, customColors)
    {
        this.region = region;
        this.atlas = atlas;
    }
}
