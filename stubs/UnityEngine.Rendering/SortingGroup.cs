// Stand-in for the Unity engine (UnityEngine.Rendering): SortingGroup, a plain component keeping its
// sorting values (nothing here draws).
namespace UnityEngine.Rendering
{
    public sealed class SortingGroup : Behaviour
    {
        public int sortingOrder { get; set; }
        public string sortingLayerName { get; set; }
    }
}
