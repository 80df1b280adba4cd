// Stand-in for the Spine runtime (spine-csharp): plain data holders, no rendering.
// A skeleton instance: one Slot per SlotData, each holding an attachment. No bones, no slot colours.
// `Skeleton.data` is an internal field in spine-csharp; public here because the game reads it.
using System.Collections.Generic;

namespace Spine
{
    public class Skeleton
    {
        public SkeletonData data;

        public Skeleton(SkeletonData data)
        {
            this.data = data;
            foreach (SlotData slotData in data.Slots)
                Slots.Add(new Slot(slotData));
        }

        public SkeletonData Data => data;
        public List<Slot> Slots { get; } = new List<Slot>();

        /// <summary>Null when the skeleton has no slot of that name.</summary>
        public Slot FindSlot(string slotName) => Slots.Find(slot => slot.Data.name == slotName);

        /// <summary>No bones in the stand-in: nothing to do.</summary>
        public void SetBonesToSetupPose() { }
    }

    public class Slot
    {
        public Slot(SlotData data)
        {
            Data = data;
        }

        public SlotData Data { get; }
        /// <summary>What the slot shows; null = nothing.</summary>
        public Attachment Attachment { get; set; }
    }
}
