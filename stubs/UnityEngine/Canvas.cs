// Stand-in for Unity: Canvas and CanvasGroup, as plain state holders (nothing is drawn).
namespace UnityEngine
{
    public enum RenderMode
    {
        ScreenSpaceOverlay,
        ScreenSpaceCamera,
        WorldSpace
    }

    [RequireComponent(typeof(RectTransform))]
    public sealed class Canvas : Behaviour
    {
        public RenderMode renderMode { get; set; }
        public Camera worldCamera { get; set; }
        public bool overrideSorting { get; set; }
        public int sortingOrder { get; set; }
        public int sortingLayerID { get; set; }
        public string sortingLayerName { get; set; } = "Default";
        public float planeDistance { get; set; } = 100f;
        public bool pixelPerfect { get; set; }
        public float scaleFactor { get; set; } = 1f;
        public float referencePixelsPerUnit { get; set; } = 100f;

        public bool isRootCanvas
        {
            get { return transform.parent == null || transform.parent.GetComponentInParent<Canvas>() == null; }
        }

        public Canvas rootCanvas
        {
            get
            {
                Canvas root = this;
                for (Transform t = transform.parent; t != null; t = t.parent)
                {
                    Canvas c = t.GetComponent<Canvas>();
                    if (c != null)
                    {
                        root = c;
                    }
                }
                return root;
            }
        }

        public Rect pixelRect
        {
            get { return new Rect(0f, 0f, Screen.width, Screen.height); }
        }

        public static void ForceUpdateCanvases()
        {
        }
    }

    public sealed class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
        public bool interactable { get; set; } = true;
        public bool blocksRaycasts { get; set; } = true;
        public bool ignoreParentGroups { get; set; }
    }
}
