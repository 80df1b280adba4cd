// Stand-in for the Spine Unity runtime (spine-unity 3.x): skeleton components, plain data holders, no rendering.
// SkeletonRenderer builds its Skeleton from skeletonDataAsset when first needed; SkeletonAnimation
// and SkeletonGraphic advance their AnimationState by Time.deltaTime in the engine's Update (and by
// hand through Update(float)); LateUpdate (the mesh rebuild) does nothing.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Spine.Unity
{
    public interface ISkeletonComponent
    {
        Skeleton Skeleton { get; }
    }

    public class SkeletonRenderer : MonoBehaviour, ISkeletonComponent
    {
        public SkeletonDataAsset skeletonDataAsset;

        [NonSerialized] private Skeleton skeleton;
        private readonly Dictionary<Material, Material> customMaterialOverride = new Dictionary<Material, Material>();
        private readonly Dictionary<Slot, Material> customSlotMaterials = new Dictionary<Slot, Material>();

        public Skeleton Skeleton
        {
            get
            {
                if (skeleton == null) Initialize(false);
                return skeleton;
            }
        }

        /// <summary>Atlas material -> material drawn instead (kept, not drawn).</summary>
        public Dictionary<Material, Material> CustomMaterialOverride => customMaterialOverride;
        /// <summary>Slot -> material drawn for that slot (kept, not drawn).</summary>
        public Dictionary<Slot, Material> CustomSlotMaterials => customSlotMaterials;

        /// <summary>Builds the skeleton from skeletonDataAsset (again when overwrite).</summary>
        public virtual void Initialize(bool overwrite)
        {
            if (skeleton != null && !overwrite) return;
            skeleton = SkeletonDataAsset.NewSkeleton(skeletonDataAsset);
            customSlotMaterials.Clear();
        }

        public virtual void LateUpdate() { }
    }

    public class SkeletonAnimation : SkeletonRenderer
    {
        [NonSerialized] public AnimationState state;

        public SkeletonAnimation()
        {
            state = new AnimationState(() => Skeleton.Data);
        }

        public AnimationState AnimationState => state;

        public override void Initialize(bool overwrite)
        {
            bool rebuilt = overwrite;
            base.Initialize(overwrite);
            if (rebuilt) state.ClearTracks();
        }

        // Unity message: one frame.
        private void Update()
        {
            Update(Time.deltaTime);
        }

        public void Update(float deltaTime)
        {
            state.Update(deltaTime);
        }
    }

    public class SkeletonGraphic : MonoBehaviour, ISkeletonComponent
    {
        public SkeletonDataAsset skeletonDataAsset;

        [NonSerialized] private Skeleton skeleton;
        private readonly AnimationState state;

        public SkeletonGraphic()
        {
            state = new AnimationState(() => Skeleton.Data);
        }

        public Skeleton Skeleton
        {
            get
            {
                if (skeleton == null) Initialize(false);
                return skeleton;
            }
        }

        public AnimationState AnimationState => state;

        public void Initialize(bool overwrite)
        {
            if (skeleton != null && !overwrite) return;
            bool rebuilt = skeleton != null;
            skeleton = SkeletonDataAsset.NewSkeleton(skeletonDataAsset);
            if (rebuilt) state.ClearTracks();
        }

        // Unity message: one frame.
        private void Update()
        {
            Update(Time.deltaTime);
        }

        public virtual void Update(float deltaTime)
        {
            state.Update(deltaTime);
        }

        public void LateUpdate() { }
    }

    public static class SkeletonExtensions
    {
        public static void SetColor(this Slot slot, Color color)
        {
            slot.R = color.r;
            slot.G = color.g;
            slot.B = color.b;
            slot.A = color.a;
        }
    }
}
