// Stand-in for the Spine runtime (spine-csharp): plain data holders, no rendering.
// A skeleton instance: one Slot per SlotData, each holding an attachment and a colour. No bones.
// `Skeleton.data` is an internal field in spine-csharp; public here because the game reads it.
using System;

namespace Spine
{
    public class Skeleton
    {
        public SkeletonData data;
        private readonly ExposedList<Slot> slots = new ExposedList<Slot>();

        public Skeleton(SkeletonData data)
        {
            this.data = data ?? throw new ArgumentNullException(nameof(data));
            foreach (SlotData slotData in data.Slots)
                slots.Add(new Slot(slotData, this));
        }

        public SkeletonData Data => data;
        public ExposedList<Slot> Slots => slots;

        /// <summary>Null when the skeleton has no slot of that name.</summary>
        public Slot FindSlot(string slotName)
        {
            for (int i = 0; i < slots.Count; i++)
                if (slots.Items[i].Data.name == slotName) return slots.Items[i];
            return null;
        }

        /// <summary>No bones in the stand-in: nothing to do.</summary>
        public void SetBonesToSetupPose() { }

        /// <summary>Slot colours back to their data's. Attachments stay: the stand-in has no setup-pose attachments.</summary>
        public void SetToSetupPose()
        {
            foreach (Slot slot in slots) slot.SetToSetupPose();
        }
    }

    public class Slot
    {
        private readonly SlotData data;
        private readonly Skeleton skeleton;

        public Slot(SlotData data, Skeleton skeleton)
        {
            this.data = data ?? throw new ArgumentNullException(nameof(data));
            this.skeleton = skeleton;
            SetToSetupPose();
        }

        public SlotData Data => data;
        public Skeleton Skeleton => skeleton;
        /// <summary>What the slot shows; null = nothing.</summary>
        public Attachment Attachment { get; set; }
        public float R { get; set; }
        public float G { get; set; }
        public float B { get; set; }
        public float A { get; set; }

        public void SetToSetupPose()
        {
            R = data.R;
            G = data.G;
            B = data.B;
            A = data.A;
        }
    }
}
