// Stand-in for the Spine Unity runtime (spine-unity 3.x): the data assets, plain data holders, no rendering.
// Host hook: a host fills a SkeletonDataAsset in code (slot names, animation names, atlas assets)
// instead of an exported skeleton file; the first skeleton made of it builds the SkeletonData, which
// every later skeleton of the asset shares.
using System.Collections.Generic;
using System.Linq;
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
        /// <summary>Animations of the skeleton (every clip lasts one second).</summary>
        public List<string> animationNames = new List<string>();

        private SkeletonData skeletonData;

        /// <summary>A new skeleton of the asset's data; no asset gives an empty skeleton (no slots).</summary>
        internal static Skeleton NewSkeleton(SkeletonDataAsset asset)
        {
            if (asset == null) return new Skeleton(new SkeletonData(null));
            if (asset.skeletonData == null)
            {
                // The page material of attachments: the first material of the first atlas asset, or null.
                var data = asset.skeletonData = new SkeletonData(asset.atlasAssets.FirstOrDefault()?.materials.FirstOrDefault());
                foreach (string slotName in asset.slotNames)
                    data.Slots.Add(new SlotData(data.Slots.Count, slotName));
                foreach (string animationName in asset.animationNames)
                    data.Animations.Add(new Animation(animationName));
            }
            return new Skeleton(asset.skeletonData);
        }
    }
}
