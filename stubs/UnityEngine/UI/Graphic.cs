// Stand-in for Unity's UI Graphic and MaskableGraphic: state holders, nothing is drawn.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        private static Material s_DefaultMaterial;

        [SerializeField] protected Material m_Material;

        public virtual Color color { get; set; } = Color.white;

        public virtual bool raycastTarget { get; set; } = true;

        public RectTransform rectTransform
        {
            get { return transform as RectTransform; }
        }

        // Like Unity, a graphic without its own material shows the shared default UI material.
        public virtual Material material
        {
            get
            {
                if (m_Material != null)
                    return m_Material;
                return s_DefaultMaterial ?? (s_DefaultMaterial = new Material(Shader.Find("UI/Default")));
            }
            set { m_Material = value; }
        }

        public virtual Texture mainTexture
        {
            get { return null; }
        }

        public virtual void SetNativeSize()
        {
        }
    }

    public abstract class MaskableGraphic : Graphic
    {
    }
}
