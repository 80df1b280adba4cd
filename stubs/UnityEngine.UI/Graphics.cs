// Stand-in for the Unity engine (UnityEngine.UI): the UI graphics (Graphic, Image, Text) as plain
// components keeping their values.
namespace UnityEngine.UI
{
    public abstract class Graphic : EventSystems.UIBehaviour
    {
        [SerializeField] Material m_Material;
        static Material defaultMaterial;

        public virtual Material material
        {
            get => m_Material != null ? m_Material : (defaultMaterial != null ? defaultMaterial : defaultMaterial = new Material { name = "Default UI Material" });
            set => m_Material = value;
        }
    }

    public class Image : Graphic
    {
    }

    public class Text : Graphic
    {
        [SerializeField] string m_Text = "";
        public virtual string text { get => m_Text; set => m_Text = value ?? ""; }
    }
}
