/*
 * Builds and dresses Spine-based avatars for NPCs, item icons and other renderers from parsed
 * equippable-item data. Awake loads the per-gender item tables, the NPC list and a stencil variant
 * for each atlas material, and creates the two prefab pools; all later calls depend on that state.
 * Equipping clears an item type's slots, attaches the item's regions from the skeleton's default
 * skin, and gives recoloured slots a color-swap material cached per source material and
 * CustomColors. Avatar data changes (EquipAvatarItem) are kept apart from renderer changes (Equip,
 * ResetOutfit, ClearAllSlotItems), so callers update each side themselves.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Zenject;
using Spine.Unity;
using Spine;

public class AvatarAssetManager : MonoBehaviour
{    
    [Inject] private GameInstantiator instantiator;
    
    [SerializeField] private GameObject npcAvatarFemalePrefab;
    [SerializeField] private GameObject npcAvatarMalePrefab;
    [SerializeField] private GameObject FemaleItemIconPrefab;
    [SerializeField] private GameObject FemaleOutfitItemIconPrefab;
    [SerializeField] private GameObject MaleItemIconPrefab;
    [SerializeField] private GameObject MaleOutfitItemIconPrefab;

    public List<AtlasAsset> atlasAssets;
    public UnityEngine.Material colorSwapMaterialProto;
    public UnityEngine.Material colorSwapMaterialStencilProto;
    public List<UnityEngine.Material> stencilAvatarMaterials;
    public List<string> itemTags;

    /// <summary>
    /// Full item tables per gender, keyed by item id; filled in Awake and used for every id lookup,
    /// hidden items included.
    /// </summary>
    private Dictionary<string, EquippableItemData> femaleEquippableItems;
    private Dictionary<string, EquippableItemData> maleEquippableItems;
    /// <summary>
    /// Player-facing subsets of the gender tables that leave out any item tagged "hidden".
    /// </summary>
    private Dictionary<string, EquippableItemData> playerMaleEquippableItems;
    private Dictionary<string, EquippableItemData> playerFemaleEquippableItems;
    /// <summary>
    /// Matched as a substring of a slot name, so any slot whose name contains "00" counts as a skin
    /// slot.
    /// </summary>
    private const string SKIN_SLOT_IDENTIFIER = "00";

    /// <summary>
    /// Keyed first by atlas page material, then by colour set, so each distinct recolour of a page
    /// reuses one Material instance. Awake adds one inner dictionary per atlas material;
    /// SetupMaterial indexes these directly, so a page material not listed in atlasAssets throws
    /// KeyNotFoundException.
    /// </summary>
    private Dictionary<Material, Dictionary<CustomColors, Material>> overrideMaterialsBySourceMaterialAndCustomColors = new Dictionary<Material, Dictionary<CustomColors, Material>>();
    private Dictionary<Material, Dictionary<CustomColors, Material>> stencilOverrideMaterialsBySourceMaterialAndCustomColors = new Dictionary<Material, Dictionary<CustomColors, Material>>();
    /// <summary>
    /// NPC definitions of both genders keyed by name; building it in Awake throws if two NPCs share
    /// a name.
    /// </summary>
    public Dictionary<string, Npc> Npcs = new Dictionary<string, Npc>();
    /// <summary>
    /// Maps each atlas material to its "_Stencil" counterpart, for SetupStencilMaterialOverrides.
    /// </summary>
    private Dictionary<Material, Material> stencilMaterialOverrides = new Dictionary<Material, Material>();

    public static Vector3 NPC_WORLD_SCALE = new Vector3(0.95f, 0.95f, 1);
    public static Vector3 NPC_UI_SCALE = new Vector3(40, 40, 1);

    private GameObjectPool<OtherAvatarController> FemaleNpcPool;
    private GameObjectPool<OtherAvatarController> MaleNpcPool;

    public static string GetAtlas( Avatar.Gender gender )
    {
        return gender == Avatar.Gender.FEMALE ? "Assets_Atlas" : "Assets_Atlas";
    }

    public Avatar GetAvatarForNpc( string npcName )
    {
        return NpcParser.NpcToAvatar( Npcs[npcName] );
    }

    /// <summary>
    /// Returns the names of all attachments the default skin holds for the named slot, i.e. the
    /// region choices available there.
    /// </summary>
    public static List<string> FindAttachmentRegionsForSlot( string slot, ISkeletonComponent skeletonComponent )
	{
		Skin defaultSkin = skeletonComponent.Skeleton.Data.DefaultSkin;
		int slotIndex = skeletonComponent.Skeleton.data.FindSlotIndex( slot );

		List<Attachment> attachments = new List<Spine.Attachment>();
		defaultSkin.FindAttachmentsForSlot( slotIndex, attachments );
		return attachments.Select( a => a.Name ).ToList();
	}

    /// <summary>
    /// Runs before any other member can be used, since every lookup below reads the tables and
    /// pools built here.
    /// </summary>
    private void Awake()
    {
        femaleEquippableItems = EquippableItemParser.ParseEquippableItems( Avatar.Gender.FEMALE );
        maleEquippableItems = EquippableItemParser.ParseEquippableItems( Avatar.Gender.MALE );
        itemTags = EquippableItemParser.ParseItemTags();
        playerMaleEquippableItems = maleEquippableItems.Where( itm => !itm.Value.tags.Contains( "hidden" ) )
                                                        .ToDictionary( itm => itm.Key, itm => itm.Value );
        playerFemaleEquippableItems = femaleEquippableItems.Where( itm => !itm.Value.tags.Contains( "hidden" ) )
                                                        .ToDictionary( itm => itm.Key, itm => itm.Value );

        foreach ( AtlasAsset atlas in atlasAssets )
        {
            foreach ( Material material in atlas.materials )
            {
                overrideMaterialsBySourceMaterialAndCustomColors[material] = new Dictionary<CustomColors, Material>( new CustomColors.EqualityComparer() );
                stencilOverrideMaterialsBySourceMaterialAndCustomColors[material] = new Dictionary<CustomColors, Material>( new CustomColors.EqualityComparer() );

                // Precondition: each atlas material needs a stencil material named
                // "<name>_Stencil" in stencilAvatarMaterials, or First() throws
                // InvalidOperationException.
                Material stencilMaterial = stencilAvatarMaterials.Where( mat => mat.name == ( material.name + "_Stencil" ) ).First();
                stencilMaterialOverrides[material] = stencilMaterial;                    
            }
        }

        Npcs = NpcParser.LoadNpcs( Avatar.Gender.FEMALE ).Concat( NpcParser.LoadNpcs( Avatar.Gender.MALE ) ).ToDictionary( npc => npc.Name, npc => npc );
        // Each pool is created with 10 as its size argument and parented under this object.
        FemaleNpcPool = new GameObjectPool<OtherAvatarController>( npcAvatarFemalePrefab, 10, instantiator, this.transform );
        MaleNpcPool = new GameObjectPool<OtherAvatarController>( npcAvatarMalePrefab, 10, instantiator, this.transform );
    }

    void OnDestroy()
    {
        FemaleNpcPool.Clear();
        MaleNpcPool.Clear();
    }

    /// <summary>
    /// Takes an instance from the pool matching the avatar's gender, then sets layer, scale,
    /// parent, appearance and animations before sorting. SetParent uses worldPositionStays false so
    /// the local scale just set is kept under the new parent. The prefab needs both a MeshRenderer
    /// and a SortingGroup, because both are written without a null check.
    /// </summary>
    public OtherAvatarController GetNpcAvatar( Avatar avatar, bool ui, string sortingLayerName, int sortingOrder, Transform parent, string introAnimation, string loopAnimation, Color? tint = null )
    {
        OtherAvatarController aac = avatar.gender == Avatar.Gender.FEMALE ? FemaleNpcPool.GetInstance() : MaleNpcPool.GetInstance();
        aac.gameObject.layer = LayerMask.NameToLayer(ui ? "UI" : "Default");
        aac.transform.localScale = ui ? NPC_UI_SCALE : NPC_WORLD_SCALE;
        aac.transform.SetParent( parent, false );
        aac.SetAvatar( avatar, ui, false, tint );
        aac.SetIntroAndLoopAnimations( introAnimation, loopAnimation );

        MeshRenderer mr = aac.gameObject.GetComponent<MeshRenderer>();
        UnityEngine.Rendering.SortingGroup sg = aac.gameObject.GetComponent<UnityEngine.Rendering.SortingGroup>();
        // A null sorting layer name falls back to "friendAvatars"; renderer and sorting group get
        // the same layer and order so they sort together.
        mr.sortingLayerName = sortingLayerName == null ? "friendAvatars" : sortingLayerName;
        sg.sortingLayerName = sortingLayerName == null ? "friendAvatars" : sortingLayerName;
        mr.sortingOrder = sortingOrder;
        sg.sortingOrder = sortingOrder;

        return aac;
    }

    /// <summary>
    /// Strips every equipped attachment and custom slot material before returning the instance, so
    /// the next GetNpcAvatar starts from a bare skeleton. The pool is chosen from the avatar's
    /// recorded gender, so that gender must match the pool the instance came from.
    /// </summary>
    public void ReleaseAvatar( OtherAvatarController aac )
    {
        ClearAllSlotItems( aac.GetRenderer() );
        GameObjectPool<OtherAvatarController> pool = aac.avatar.gender == Avatar.Gender.FEMALE ? FemaleNpcPool : MaleNpcPool;
        pool.ReleaseInstance( aac );
    }

	/// <summary>
	/// Throws KeyNotFoundException when itemId is not in the avatar's gender table. Outfits use the
	/// outfit icon prefab of that gender and other types the plain item prefab.
	/// </summary>
	public GameObject CreateItemIcon( string itemId, Avatar avatar)
    {
        Dictionary<string, EquippableItemData> items = avatar.gender == Avatar.Gender.FEMALE ? femaleEquippableItems : maleEquippableItems;
        EquippableItemData item = items[itemId];

        GameObject itemIconPrefab = FemaleItemIconPrefab;
        if ( item.type == EquippableItemType.Outfit )
            itemIconPrefab = avatar.gender == Avatar.Gender.FEMALE ? FemaleOutfitItemIconPrefab : MaleOutfitItemIconPrefab;
        else
            itemIconPrefab = avatar.gender == Avatar.Gender.FEMALE ? FemaleItemIconPrefab : MaleItemIconPrefab;

		GameObject icon = instantiator.Instantiate( itemIconPrefab );
        SkeletonRenderer sr = icon.GetComponent<SkeletonRenderer>();
        // Color.clear turns off global tinting, since SetupAttachment and SetSlotColors only tint
        // when the tint is non-clear or has alpha.
        Equip( sr, item.id, avatar, false, Color.clear );

        SkeletonAnimation spine = icon.GetComponent<SkeletonAnimation>();
        // Update(0) and LateUpdate apply the icon pose and build the mesh now, so the icon is
        // right on the frame it is returned instead of one frame later.
        spine.AnimationState.SetAnimation( 0, item.iconAnimation, false );
        spine.Update( 0 );
        spine.LateUpdate();

        return icon;
    }

    /// <summary>
    /// True only when the id exists in the avatar's gender table and its type matches itemType;
    /// hidden items count too.
    /// </summary>
    public bool ItemExists(string id, EquippableItemType itemType, Avatar avatar)
    {
        Dictionary<string, EquippableItemData> items = GetAllEquippableItemsFromAvatar( avatar);
        return (items.ContainsKey(id) && items[id].type == itemType);
    }

    public Dictionary<string, EquippableItemData> GetPlayerEquippableItems( Avatar avatar )
    {
        return avatar.gender == Avatar.Gender.FEMALE ? playerFemaleEquippableItems : playerMaleEquippableItems;
    }

    public Dictionary<string, EquippableItemData> GetAllEquippableItemsFromAvatar( Avatar avatar )
    {
        return avatar.gender == Avatar.Gender.FEMALE ? femaleEquippableItems : maleEquippableItems;
    }

    public Dictionary<string, EquippableItemData> GetAllFemaleEquippableItems()
    {
        return femaleEquippableItems;
    }

    public Dictionary<string, EquippableItemData> GetAllMaleEquippableItems()
    {
        return maleEquippableItems;
    }

    /// <summary>
    /// Changes only the avatar's data, not any renderer. Equipping a non-outfit item that clashes
    /// with the current outfit swaps the outfit for EMPTY's id. For example, a Hair item keeps the
    /// outfit, while a type other than Accessories or Hair that has attachments drops it. The new
    /// item then replaces whatever was recorded for its type.
    /// </summary>
    public void EquipAvatarItem( Avatar avatar, EquippableItemData item )
    {
        if ( item.type != EquippableItemType.Outfit && avatar.EquippedItems.ContainsKey( EquippableItemType.Outfit )
            && !IsCompatibleWithOutfit( item.id, avatar.EquippedItems[EquippableItemType.Outfit], avatar ) )
        {
            avatar.EquippedItems[EquippableItemType.Outfit] = EquippableItemData.EMPTY.id;
        }

        avatar.EquippedItems[item.type] = item.id;
    }

    /// <summary>
    /// Maps each atlas material to its stencil variant on the renderer, so default-material slots
    /// also draw with stencil.
    /// </summary>
    public void SetupStencilMaterialOverrides( SkeletonRenderer sr )
    {
        foreach ( var pair in stencilMaterialOverrides )
        {
            sr.CustomMaterialOverride[pair.Key] = pair.Value;
        }
    }

	/// <summary>
	/// Throws KeyNotFoundException for an id missing from the avatar's gender table.
	/// </summary>
	public void Equip( SkeletonRenderer skeletonRenderer, string itemId, Avatar avatar, bool useStencil, Color globalTint)
	{
        Dictionary<string, EquippableItemData> items = GetAllEquippableItemsFromAvatar( avatar );
        Equip( skeletonRenderer, items[itemId], avatar, useStencil, globalTint );
	}

    /// <summary>
    /// Works in three steps: clear every slot of the item's type, attach the item's regions, then
    /// handle slots the item disables. Slots marked with a "_keep" region are skipped in both
    /// loops, so whatever is already attached there stays.
    /// </summary>
    private void Equip( SkeletonRenderer skeletonRenderer, EquippableItemData item, Avatar avatar, bool useStencil, Color globalTint )
    {
        List<string> keepRegionSlots = item.attachments.Where( a => a is SpineAtlasRegionAttachment && ((SpineAtlasRegionAttachment)a).region == "_keep" ).Select( a => a.slot )
                                                                    .ToList();
        foreach ( string slotName in EquippableItemData.GetSlotNames( item.type )  )
        {
            // If an attachment exists on this slot for the incoming item, we don't need to clear it.
            if ( keepRegionSlots.Contains( slotName ) )
                continue;

            Slot slot = skeletonRenderer.Skeleton.FindSlot( slotName );
            if ( slot == null )
                continue;

            Attachment oldAttachment = slot.Attachment;
            // Removing the custom slot material as well means a cleared slot does not keep a
            // recolour from the item it held before.
            slot.Attachment = null;
            skeletonRenderer.CustomSlotMaterials.Remove( slot );
        }

        for ( int i = 0; i < item.attachments.Length; ++i )
        {
            EquippableItemAttachment attachment = item.attachments[i];

            // Skip attachments that are the _keep placeholder attachments. The placeholders indicate where we don't need to clear out an existing attachment
            if ( keepRegionSlots.Contains( attachment.slot ) )
                continue;

            Slot slot = skeletonRenderer.Skeleton.FindSlot( attachment.slot );
            if ( slot == null )
                continue;

            // Every attachment that is not a "_keep" placeholder must be a
            // SpineAtlasRegionAttachment, or this cast throws.
            SetupAttachment( skeletonRenderer, slot, (SpineAtlasRegionAttachment)attachment, useStencil, globalTint );
        }

        // Dependent items are re-equipped before the disabled slots are cleared; in the reverse
        // order, re-equipping would fill slots again that this item hides.
        if ( item.disabledSlots.Length > 0 )
        {
            ReEquipDependentTypeIfApplicable( skeletonRenderer, item, avatar, useStencil, globalTint );
            ApplyDisabledSlots( skeletonRenderer, item );
        }
    }

    /// <summary>
    /// Clears the slots of every EquippableItemType value and their custom materials; slots missing
    /// from this skeleton are skipped.
    /// </summary>
    public void ClearAllSlotItems( SkeletonRenderer skeletonRenderer )
    {
        foreach( EquippableItemType type in Enum.GetValues( typeof( EquippableItemType ) ) )
        {
            foreach ( string slotName in EquippableItemData.GetSlotNames( type ) )
            {
                Slot slot = skeletonRenderer.Skeleton.FindSlot( slotName );
                if ( slot == null )
                    continue;

                Attachment oldAttachment = slot.Attachment;
                slot.Attachment = null;
                skeletonRenderer.CustomSlotMaterials.Remove( slot );
            }
        }
    }

    /// <summary>
    /// Returns false if either id is unknown for the avatar's gender. An item with no attachments
    /// always fits; otherwise only Accessories and Hair fit with an outfit. The outfit's own data
    /// is not checked beyond existing.
    /// </summary>
    public bool IsCompatibleWithOutfit( string itemId, string outfitId, Avatar avatar )
    {
        Dictionary<string, EquippableItemData> items = GetAllEquippableItemsFromAvatar(  avatar );

        if ( !items.ContainsKey( itemId ) || !items.ContainsKey( outfitId ) )
            return false;

        if ( items[itemId].attachments.Count() == 0 )
            return true;

        return items[itemId].type == EquippableItemType.Accessories || items[itemId].type == EquippableItemType.Hair;
    }

    /// <summary>
    /// Clears the slots the outfit used (attachments only, not custom materials), then re-equips
    /// every recorded non-outfit item so they fill those slots again. A null or unknown outfitId
    /// skips the clearing and only re-equips. Recorded ids missing from the table are skipped.
    /// </summary>
    public void ResetOutfit( SkeletonRenderer skeletonRenderer, string outfitId, Avatar avatar, bool useStencil, Color globalTint )
    {
        Dictionary<string, EquippableItemData> items = avatar.gender == Avatar.Gender.FEMALE ? femaleEquippableItems : maleEquippableItems;
        if ( outfitId != null && items.ContainsKey( outfitId ) )
        {
            EquippableItemData outfit = items[outfitId];
            foreach ( string slotName in outfit.attachments.Select( a => a.slot ) )
            {
                Slot slot = skeletonRenderer.Skeleton.FindSlot( slotName );
                if ( slot == null )
                    continue;

                slot.Attachment = null;
            }
        }        
        
        foreach ( string itemId in avatar.EquippedItems.Where(i => i.Key != EquippableItemType.Outfit ).Select( i => i.Value ) )
        {
            if ( !items.ContainsKey( itemId ) )
                continue;

            EquippableItemData item = items[itemId];
            Equip( skeletonRenderer, item, avatar,useStencil, globalTint );
        }
    }

    /// <summary>
    /// Skin slots start from skinColor and other slots from their setup colour; other slots change
    /// only when the tint has non-zero alpha. RGB is blended toward the tint by tint alpha and the
    /// base alpha is kept. For example, base r 0.2, tint r 1.0, alpha 0.5: 0.2 + (1.0 - 0.2) * 0.5
    /// = 0.6.
    /// </summary>
    public void SetSlotColors( ISkeletonComponent skeletonComponent, Color skinColor, Color globalTint )
    {
        foreach ( Slot slot in skeletonComponent.Skeleton.Slots )
        {
            bool isSkinSlot = slot.Data.Name.Contains( SKIN_SLOT_IDENTIFIER );
            bool hasGlobalTint = globalTint.a > Mathf.Epsilon;
            
            if ( isSkinSlot || hasGlobalTint ) 
            {
                Color c = isSkinSlot ? skinColor :  new Color(slot.Data.R, slot.Data.G, slot.Data.B, slot.Data.A); 
                Color finalColor = new Color( c.r + ( globalTint.r - c.r ) * globalTint.a, c.g + ( globalTint.g - c.g ) * globalTint.a, c.b + ( globalTint.b - c.b ) * globalTint.a, c.a );                
                slot.SetColor( finalColor );
            }
        }
    }

	/// <summary>
	/// Looks up the region by name in the default skin at the slot's index and attaches it. It then
	/// finds the atlas page material behind the attachment and sets up a recolour material for it.
	/// </summary>
	public void SetupAttachment( SkeletonRenderer skeletonRenderer, Slot slot, SpineAtlasRegionAttachment itemAttachment, bool useStencil, Color globalTint )
	{
        Skin defaultSkin = skeletonRenderer.Skeleton.Data.defaultSkin;        

        AtlasAsset atlasAsset = atlasAssets.Find( a => a.name == itemAttachment.atlas );
        Attachment newAttachment = defaultSkin.GetAttachment( slot.Data.Index, itemAttachment.region );
        CustomColors customColors = itemAttachment.customColors;
        // The item's colours are cloned before the tint is set, so the shared item data is not
        // changed; skin slots never take the global tint here.
        if ( globalTint != Color.clear && !slot.Data.Name.Contains( SKIN_SLOT_IDENTIFIER ) )
        {
            customColors = (CustomColors)customColors.Clone();
            customColors.tint = globalTint;
        }
        slot.Attachment = newAttachment;        

        AtlasRegion region = null;
        // Only region and mesh attachments give an atlas region; for anything else, or a missing
        // attachment, the material is null and SetupMaterial does nothing.
        if ( newAttachment is RegionAttachment )
        {
            region = ( (RegionAttachment)newAttachment ).RendererObject as AtlasRegion;
        }
        else if ( newAttachment is MeshAttachment )
        {
            region = ( (MeshAttachment)newAttachment ).RendererObject as AtlasRegion;
        }
        Material currentMaterial = GetRenderMaterial( region );

        SetupMaterial( skeletonRenderer, slot, currentMaterial, customColors, useStencil, globalTint );
	}

    /// <summary>
    /// Outfits always give EMPTY. Otherwise picks uniformly among non-hidden items of the type;
    /// Random.Range with ints excludes the upper bound, so with zero options index 0 is used and
    /// ElementAt throws.
    /// </summary>
    public EquippableItemData RandomItem( EquippableItemType itemType, Avatar.Gender gender )
    {   
        if ( itemType == EquippableItemType.Outfit )
            return EquippableItemData.EMPTY;

        Dictionary<string, EquippableItemData> items = gender == Avatar.Gender.FEMALE ? femaleEquippableItems : maleEquippableItems;
        IEnumerable<EquippableItemData> itemOptions = items.Values.Where( i => i.type == itemType && !i.tags.Contains("hidden") );

        return itemOptions.ElementAt( UnityEngine.Random.Range( 0, itemOptions.Count() ) );
    }

    /// <summary>
    /// Like RandomItem but limited to items tagged "default". ElementAtOrDefault returns null when
    /// there are none, so callers get null instead of an exception.
    /// </summary>
    public EquippableItemData RandomDefaultItem( EquippableItemType itemType, Avatar.Gender gender )
    {
        if ( itemType == EquippableItemType.Outfit )
            return EquippableItemData.EMPTY;

        Dictionary<string, EquippableItemData> items = gender == Avatar.Gender.FEMALE ? femaleEquippableItems : maleEquippableItems;
        IEnumerable<EquippableItemData> itemOptions = items.Values.Where( i => i.type == itemType && i.tags.Contains( "default" ) );

        return itemOptions.ElementAtOrDefault( UnityEngine.Random.Range( 0, itemOptions.Count() ) );
    }

    /// <summary>
    /// Recolours only slots that already have a custom material. That material comes from the
    /// shared cache, so every slot holding the same instance changes too.
    /// </summary>
    public void UpdateSlotMaterialColors( SkeletonRenderer skeletonRenderer, string slotName, CustomColors customColors, Color globalTint )
    {
        Slot slot = skeletonRenderer.Skeleton.FindSlot( slotName );
        if ( skeletonRenderer.CustomSlotMaterials.ContainsKey( slot ) )
        {
            Material currentMaterial = skeletonRenderer.CustomSlotMaterials[slot];
            SetMaterialColors( currentMaterial, customColors, globalTint );
        }
    }

    private Material GetRenderMaterial(AtlasRegion region)
    {
        if ( region == null )
            return null;

        return region.page.rendererObject as Material;
    }

	/// <summary>
	/// Leaves the slot on its atlas material when there are no colour overrides. Otherwise it takes
	/// the cached or new color-swap material for this page and colour set (stencil or not). It
	/// copies the page texture onto it, writes the colours and assigns it to the slot.
	/// </summary>
	private void SetupMaterial( SkeletonRenderer skeletonRenderer, Slot currentSlot, Material currentMaterial, CustomColors customColors, bool useStencil, Color globalTint )
	{
        if ( customColors == null || !customColors.HasOverrides() || currentMaterial == null )
            return;

        Material overrideMaterial = !useStencil ? GetOrCreateMaterial( overrideMaterialsBySourceMaterialAndCustomColors[currentMaterial], colorSwapMaterialProto, customColors )
                                                                                                            : GetOrCreateMaterial( stencilOverrideMaterialsBySourceMaterialAndCustomColors[currentMaterial], colorSwapMaterialStencilProto, customColors );
        overrideMaterial.mainTexture = currentMaterial.mainTexture;
        
        // The material can be shared by several slots, so this name is that of the slot set up
        // most recently.
        overrideMaterial.name = currentSlot.Data.name;

        SetMaterialColors( overrideMaterial, customColors, globalTint );                       

        skeletonRenderer.CustomSlotMaterials[currentSlot] = overrideMaterial;
    }

    /// <summary>
    /// Clones the prototype only on a cache miss; hits return the existing instance, matched with
    /// CustomColors.EqualityComparer given in Awake.
    /// </summary>
    private Material GetOrCreateMaterial( Dictionary<CustomColors, Material> cachedMaterials, Material materialProto, CustomColors customColors )
    {
        Material mat = !cachedMaterials.ContainsKey( customColors ) ? new Material( materialProto ) : cachedMaterials[customColors];
        cachedMaterials[customColors] = mat;

        return mat;
    }

    /// <summary>
    /// Writes the tint and the main and shadow colour for each of the red, green and blue channels
    /// to the shader properties the color-swap material reads.
    /// </summary>
    private Material SetMaterialColors( Material m, CustomColors cc, Color globalTint )
    {
        m.SetColor( "_Tint", globalTint );
        m.SetColor( "_RedMain", cc.mainR );
        m.SetColor( "_RedShadow", cc.shadowR );
        m.SetColor( "_GreenMain", cc.mainG );
        m.SetColor( "_GreenShadow", cc.shadowG );
        m.SetColor( "_BlueMain", cc.mainB );
        m.SetColor( "_BlueShadow", cc.shadowB );

        return m;
    }

    /// <summary>
    /// Treats the item recorded in avatar data for this type as the one being replaced, so it runs
    /// before that data is updated. Each item type that the old item disabled gets its recorded
    /// item re-equipped, so slots it hid become visible again. Dependent items that disable slots
    /// themselves are not re-equipped.
    /// </summary>
    private void ReEquipDependentTypeIfApplicable( SkeletonRenderer skeletonRenderer, EquippableItemData newItem, Avatar avatar, bool useStencil, Color globalTint )
    {
        if ( avatar.EquippedItems.ContainsKey( newItem.type ) )
        {
            EquippableItemData prevEquippedItem = GetAllEquippableItemsFromAvatar( avatar )[avatar.EquippedItems[newItem.type]];
            foreach ( EquippableItemType dependentType in prevEquippedItem.GetDisabledSlotItemTypes() )
            {
                if ( avatar.EquippedItems.ContainsKey( dependentType ) ) 
                {
                    EquippableItemData prevDependentItem = GetAllEquippableItemsFromAvatar( avatar )[avatar.EquippedItems[dependentType]];
                    if ( prevDependentItem.disabledSlots.Length == 0 )
                        Equip( skeletonRenderer, prevDependentItem, avatar, useStencil, globalTint );
                }
            }
        }
    }

    /// <summary>
    /// Every disabled slot name must exist on the skeleton, because FindSlot's result is used
    /// without a null check.
    /// </summary>
    private void ApplyDisabledSlots( SkeletonRenderer skeletonRenderer, EquippableItemData item )
    {
        foreach ( string slotName in item.disabledSlots )
        {
            skeletonRenderer.Skeleton.FindSlot( slotName ).Attachment = null;
        }
    }
}
