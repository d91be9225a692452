// Stand-in for Unity's UI layout components: the settings are held, the layout itself is not computed.
namespace UnityEngine.UI
{
    public abstract class LayoutGroup : EventSystems.UIBehaviour
    {
        public TextAnchor childAlignment { get; set; } = TextAnchor.UpperLeft;
    }

    public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
    {
        public float spacing { get; set; }
    }

    public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
    }

    public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
    }

    public class GridLayoutGroup : LayoutGroup
    {
        public Vector2 cellSize { get; set; } = new Vector2(100, 100);
        public Vector2 spacing { get; set; }
        public int constraintCount { get; set; } = 2;
    }

    public class LayoutElement : EventSystems.UIBehaviour
    {
        public float minWidth { get; set; } = -1;
        public float minHeight { get; set; } = -1;
        public float preferredHeight { get; set; } = -1;
    }

    public class ContentSizeFitter : EventSystems.UIBehaviour
    {
        public enum FitMode
        {
            Unconstrained,
            MinSize,
            PreferredSize
        }

        public FitMode horizontalFit { get; set; }
        public FitMode verticalFit { get; set; }
    }

    public static class LayoutRebuilder
    {
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot)
        {
        }
    }

    public class Mask : EventSystems.UIBehaviour
    {
    }

    public class Shadow : EventSystems.UIBehaviour
    {
        public Color effectColor { get; set; } = new Color(0f, 0f, 0f, 0.5f);
    }

    public class Outline : Shadow
    {
    }
}
