// Stand-in for Unity's UI Image and RawImage: state holders, nothing is drawn.
namespace UnityEngine.UI
{
    public class Image : MaskableGraphic
    {
        public enum Type
        {
            Simple,
            Sliced,
            Tiled,
            Filled
        }

        public enum FillMethod
        {
            Horizontal,
            Vertical,
            Radial90,
            Radial180,
            Radial360
        }

        public enum OriginHorizontal
        {
            Left,
            Right
        }

        [SerializeField] private float m_FillAmount = 1f;

        public Sprite sprite { get; set; }
        public Type type { get; set; }
        public FillMethod fillMethod { get; set; } = FillMethod.Radial360;
        public int fillOrigin { get; set; }

        public float fillAmount
        {
            get { return m_FillAmount; }
            set { m_FillAmount = Mathf.Clamp01(value); }
        }

        public override Texture mainTexture
        {
            get { return sprite != null ? sprite.texture : null; }
        }

        /// <summary>
        /// Raw sprite pixels here and in SetNativeSize, while Unity divides by the sprite's pixels
        /// per unit relative to the canvas reference.
        /// </summary>
        public virtual float preferredWidth
        {
            get { return sprite != null ? sprite.rect.width : 0; }
        }

        public virtual float preferredHeight
        {
            get { return sprite != null ? sprite.rect.height : 0; }
        }

        // The sprite's size in pixels.
        public override void SetNativeSize()
        {
            if (sprite != null)
                rectTransform.sizeDelta = new Vector2(sprite.rect.width, sprite.rect.height);
        }
    }

    public class RawImage : MaskableGraphic
    {
        public Texture texture { get; set; }

        public override Texture mainTexture
        {
            get { return texture; }
        }

        // The texture's size in pixels.
        public override void SetNativeSize()
        {
            if (texture != null)
                rectTransform.sizeDelta = new Vector2(texture.width, texture.height);
        }
    }
}
