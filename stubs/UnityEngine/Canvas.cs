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

        /// <summary>
        /// Always the full screen here, ignoring renderMode and worldCamera, unlike Unity's actual
        /// render area.
        /// </summary>
        public Rect pixelRect
        {
            get { return new Rect(0f, 0f, Screen.width, Screen.height); }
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
