// Stand-in for the Spine runtime (spine-csharp): plain data holders, no rendering.
// Skeleton data (slots, animations, default skin) and attachments. No bones, meshes or timelines:
// an animation is a name and a duration. The lower-case fields that spine-csharp keeps internal
// (SkeletonData.defaultSkin, SlotData.name, Animation.name) are public here because the game reads them.
using System;
using System.Collections.Generic;

namespace Spine
{
    public class SkeletonData
    {
        public string name;
        public Skin defaultSkin;
        internal float defaultAnimationDuration = 1f;
        private readonly ExposedList<SlotData> slots = new ExposedList<SlotData>();
        private readonly ExposedList<Animation> animations = new ExposedList<Animation>();

        public SkeletonData() : this(null) { }

        /// <param name="pageRendererObject">Gives the atlas page's renderer object (a Material) of new attachments.</param>
        internal SkeletonData(Func<object> pageRendererObject)
        {
            defaultSkin = new Skin("default", pageRendererObject);
        }

        public string Name => name;
        public ExposedList<SlotData> Slots => slots;
        public ExposedList<Animation> Animations => animations;
        public Skin DefaultSkin => defaultSkin;

        internal void AddSlot(string slotName) => slots.Add(new SlotData(slots.Count, slotName));

        internal Animation AddAnimation(string animationName, float duration)
        {
            var animation = new Animation(animationName, duration);
            animations.Add(animation);
            return animation;
        }

        public SlotData FindSlot(string slotName)
        {
            int index = FindSlotIndex(slotName);
            return index < 0 ? null : slots.Items[index];
        }

        /// <summary>-1 when the skeleton has no slot of that name.</summary>
        public int FindSlotIndex(string slotName)
        {
            for (int i = 0; i < slots.Count; i++)
                if (slots.Items[i].name == slotName) return i;
            return -1;
        }

        /// <summary>Null when no animation of that name exists (yet).</summary>
        public Animation FindAnimation(string animationName)
        {
            for (int i = 0; i < animations.Count; i++)
                if (animations.Items[i].name == animationName) return animations.Items[i];
            return null;
        }

        /// <summary>The stand-in is lenient: an animation it was not told about is made with the default duration.</summary>
        internal Animation FindOrAddAnimation(string animationName) =>
            FindAnimation(animationName) ?? AddAnimation(animationName, defaultAnimationDuration);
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
        public float R { get; set; } = 1f;
        public float G { get; set; } = 1f;
        public float B { get; set; } = 1f;
        public float A { get; set; } = 1f;
    }

    public class Animation
    {
        public string name;

        public Animation(string name, float duration)
        {
            this.name = name ?? throw new ArgumentNullException(nameof(name));
            Duration = duration;
        }

        public string Name => name;
        /// <summary>Seconds one play of the clip takes.</summary>
        public float Duration { get; set; }

        public override string ToString() => name;
    }

    /// <summary>
    /// A skin answers every attachment asked of it: GetAttachment makes a RegionAttachment of that
    /// name for the slot on first request (on the skeleton's first atlas page) and keeps it, so
    /// FindAttachmentsForSlot lists what was asked for that slot.
    /// </summary>
    public class Skin
    {
        private readonly Func<object> pageRendererObject;
        private readonly Dictionary<(int, string), Attachment> attachments = new Dictionary<(int, string), Attachment>();
        private readonly List<(int slotIndex, Attachment attachment)> ordered = new List<(int, Attachment)>();

        internal Skin(string name, Func<object> pageRendererObject)
        {
            Name = name;
            this.pageRendererObject = pageRendererObject;
        }

        public string Name { get; }

        public Attachment GetAttachment(int slotIndex, string name)
        {
            if (slotIndex < 0 || name == null) return null;
            if (!attachments.TryGetValue((slotIndex, name), out Attachment attachment))
            {
                var page = new AtlasPage { rendererObject = pageRendererObject?.Invoke() };
                attachment = new RegionAttachment(name) { RendererObject = new AtlasRegion { name = name, page = page } };
                attachments[(slotIndex, name)] = attachment;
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
        protected Attachment(string name)
        {
            Name = name ?? throw new ArgumentNullException(nameof(name));
        }

        public string Name { get; }

        public override string ToString() => Name;
    }

    public class RegionAttachment : Attachment
    {
        public RegionAttachment(string name) : base(name) { }

        /// <summary>The AtlasRegion the attachment is drawn from.</summary>
        public object RendererObject { get; set; }
    }

    public class MeshAttachment : Attachment
    {
        public MeshAttachment(string name) : base(name) { }

        /// <summary>The AtlasRegion the attachment is drawn from.</summary>
        public object RendererObject { get; set; }
    }

    public class AtlasRegion
    {
        public string name;
        public AtlasPage page;
    }

    public class AtlasPage
    {
        /// <summary>In spine-unity, the page's Material.</summary>
        public object rendererObject;
    }
}
