// Stand-in for the Spine runtime (spine-csharp): plain data holders, no rendering.
// Skeleton data (slots, animations, default skin) and attachments. No bones, meshes or timelines:
// an animation is a name. The lower-case fields that spine-csharp keeps internal
// (SkeletonData.defaultSkin, SlotData.name, Animation.name) are public here because the game reads them.
using System.Collections.Generic;

namespace Spine
{
    public class SkeletonData
    {
        public Skin defaultSkin;

        /// <param name="pageRendererObject">The atlas page's renderer object (a Material) of new attachments.</param>
        internal SkeletonData(object pageRendererObject)
        {
            defaultSkin = new Skin(pageRendererObject);
        }

        public List<SlotData> Slots { get; } = new List<SlotData>();
        public List<Animation> Animations { get; } = new List<Animation>();
        public Skin DefaultSkin => defaultSkin;

        /// <summary>-1 when the skeleton has no slot of that name.</summary>
        public int FindSlotIndex(string slotName) => Slots.FindIndex(slot => slot.name == slotName);
    }

    public class SlotData
    {
        public string name;

        public SlotData(int index, string name)
        {
            Index = index;
            this.name = name;
        }

        public int Index { get; }
        public string Name => name;
        public float R { get; } = 1f;
        public float G { get; } = 1f;
        public float B { get; } = 1f;
        public float A { get; } = 1f;
    }

    public class Animation
    {
        public string name;

        public Animation(string name)
        {
            this.name = name;
        }

        public string Name => name;
    }

    /// <summary>
    /// A skin answers every attachment asked of it: GetAttachment makes a RegionAttachment of that
    /// name for the slot on first request (on the skeleton's first atlas page) and keeps it, so
    /// FindAttachmentsForSlot lists what was asked for that slot.
    /// </summary>
    public class Skin
    {
        private readonly object pageRendererObject;
        private readonly List<(int slotIndex, Attachment attachment)> ordered = new List<(int, Attachment)>();

        internal Skin(object pageRendererObject)
        {
            this.pageRendererObject = pageRendererObject;
        }

        public Attachment GetAttachment(int slotIndex, string name)
        {
            Attachment attachment = ordered.Find(a => a.slotIndex == slotIndex && a.attachment.Name == name).attachment;
            if (attachment == null)
            {
                var page = new AtlasPage { rendererObject = pageRendererObject };
                attachment = new RegionAttachment { Name = name, RendererObject = new AtlasRegion { page = page } };
                ordered.Add((slotIndex, attachment));
            }
            return attachment;
        }

        public void FindAttachmentsForSlot(int slotIndex, List<Attachment> attachments)
        {
            foreach (var (index, attachment) in ordered)
                if (index == slotIndex) attachments.Add(attachment);
        }
    }

    public abstract class Attachment
    {
        public string Name { get; internal set; }
    }

    public class RegionAttachment : Attachment
    {
        /// <summary>The AtlasRegion the attachment is drawn from.</summary>
        public object RendererObject { get; set; }
    }

    public class MeshAttachment : Attachment
    {
        /// <summary>The AtlasRegion the attachment is drawn from.</summary>
        public object RendererObject { get; set; }
    }

    public class AtlasRegion
    {
        public AtlasPage page;
    }

    public class AtlasPage
    {
        /// <summary>In spine-unity, the page's Material.</summary>
        public object rendererObject;
    }
}
