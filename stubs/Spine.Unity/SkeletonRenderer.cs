// Stand-in for the Spine Unity runtime (spine-unity 3.x): skeleton components, plain data holders, no rendering.
// SkeletonRenderer builds its Skeleton from skeletonDataAsset when first needed; SkeletonAnimation
// advances its AnimationState by Time.deltaTime in the engine's Update, SkeletonGraphic only through
// Update(float); LateUpdate (the mesh rebuild) does nothing.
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

        private Skeleton skeleton;

        public Skeleton Skeleton => skeleton ??= SkeletonDataAsset.NewSkeleton(skeletonDataAsset);

        /// <summary>Atlas material -> material drawn instead (kept, not drawn).</summary>
        public Dictionary<Material, Material> CustomMaterialOverride { get; } = new Dictionary<Material, Material>();
        /// <summary>Slot -> material drawn for that slot (kept, not drawn).</summary>
        public Dictionary<Slot, Material> CustomSlotMaterials { get; } = new Dictionary<Slot, Material>();

        public void LateUpdate() { }
    }

    public class SkeletonAnimation : SkeletonRenderer
    {
        [NonSerialized] public AnimationState state = new AnimationState();

        public AnimationState AnimationState => state;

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

    public class SkeletonGraphic : MonoBehaviour
    {
        public AnimationState AnimationState { get; } = new AnimationState();

        public void Update(float deltaTime)
        {
            AnimationState.Update(deltaTime);
        }

        public void LateUpdate() { }
    }

    public static class SkeletonExtensions
    {
        /// <summary>Slot colours are not kept (nothing reads them back).</summary>
        public static void SetColor(this Slot slot, Color color) { }
    }
}
