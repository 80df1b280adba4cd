// Stand-in for the Unity engine (UnityEngine.Rendering): SortingGroup, a plain component keeping its values.
namespace UnityEngine.Rendering
{
    public sealed class SortingGroup : Behaviour
    {
        [SerializeField] int m_SortingOrder;
        [SerializeField] string m_SortingLayerName = "Default";
        public int sortingOrder { get => m_SortingOrder; set => m_SortingOrder = value; }
        public string sortingLayerName { get => m_SortingLayerName; set => m_SortingLayerName = value; }
    }
}
