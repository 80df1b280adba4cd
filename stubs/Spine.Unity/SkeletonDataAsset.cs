// Stand-in for the Spine Unity runtime (spine-unity 3.x): the data assets, plain data holders, no rendering.
// Host hook: a host fills a SkeletonDataAsset in code (slot names, animation names and durations,
// atlas assets) instead of an exported skeleton file; GetSkeletonData() builds the SkeletonData
// from it on first call and keeps it (Clear() drops it so that later changes are picked up).
using System.Collections.Generic;
using UnityEngine;

namespace Spine.Unity
{
    public class AtlasAsset : ScriptableObject
    {
        /// <summary>The atlas pages' materials.</summary>
        public Material[] materials = new Material[0];
    }

    public class SkeletonDataAsset : ScriptableObject
    {
        public AtlasAsset[] atlasAssets = new AtlasAsset[0];
        /// <summary>Slots of the skeleton, in draw order (a slot's Index is its position here).</summary>
        public List<string> slotNames = new List<string>();
        /// <summary>Animations of the skeleton; durations come from SetAnimationDuration, else defaultAnimationDuration.</summary>
        public List<string> animationNames = new List<string>();
        /// <summary>Seconds of an animation given no duration, also of one made on demand for an unknown name.</summary>
        public float defaultAnimationDuration = 1f;

        private readonly Dictionary<string, float> animationDurations = new Dictionary<string, float>();
        private SkeletonData skeletonData;

        /// <summary>Gives an animation its duration in seconds (adds the name to animationNames if missing).</summary>
        public void SetAnimationDuration(string animationName, float seconds)
        {
            if (!animationNames.Contains(animationName)) animationNames.Add(animationName);
            animationDurations[animationName] = seconds;
            if (skeletonData != null)
            {
                Animation animation = skeletonData.FindAnimation(animationName);
                if (animation != null) animation.Duration = seconds;
                else skeletonData.AddAnimation(animationName, seconds);
            }
        }

        public SkeletonData GetSkeletonData(bool quiet = false)
        {
            if (skeletonData != null) return skeletonData;
            var data = new SkeletonData(FirstMaterial) { name = name, defaultAnimationDuration = defaultAnimationDuration };
            foreach (string slotName in slotNames)
                if (data.FindSlot(slotName) == null) data.AddSlot(slotName);
            foreach (string animationName in animationNames)
                if (data.FindAnimation(animationName) == null)
                    data.AddAnimation(animationName, animationDurations.TryGetValue(animationName, out float d) ? d : defaultAnimationDuration);
            return skeletonData = data;
        }

        public void Clear()
        {
            skeletonData = null;
        }

        /// <summary>A new skeleton of the asset's data; no asset gives an empty skeleton (no slots).</summary>
        internal static Skeleton NewSkeleton(SkeletonDataAsset asset)
        {
            return new Skeleton(asset != null ? asset.GetSkeletonData() : new SkeletonData());
        }

        // The page material of attachments: the first material of the first atlas asset, or null.
        private object FirstMaterial()
        {
            if (atlasAssets == null || atlasAssets.Length == 0 || atlasAssets[0] == null) return null;
            Material[] materials = atlasAssets[0].materials;
            return materials != null && materials.Length > 0 && materials[0] != null ? materials[0] : null;
        }
    }
}
