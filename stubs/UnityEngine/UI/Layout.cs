// Stand-in for Unity's UI layout components: the settings are held; layout groups are not computed, a ContentSizeFitter
// fits its rect to the preferred size of the text or image on its node.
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

        // The preferred size along an axis of the text or image on the node (a LayoutElement's preferred height first);
        // null when nothing on the node gives one (layout groups are not computed here).
        private float? Preferred(int axis)
        {
            LayoutElement element = GetComponent<LayoutElement>();
            if (axis == 1 && element != null && element.preferredHeight >= 0)
                return element.preferredHeight;
            Text text = GetComponent<Text>();
            if (text != null)
                return axis == 0 ? text.preferredWidth : text.preferredHeight;
            Image image = GetComponent<Image>();
            if (image != null)
                return axis == 0 ? image.preferredWidth : image.preferredHeight;
            return null;
        }

        // Unity fits the rect when it lays the canvas out before drawing; here at the end of each frame. The width is
        // fitted before the height, which a wrapping text reads. A change of size is told to the node's UI behaviours.
        protected virtual void LateUpdate()
        {
            RectTransform rect = (RectTransform)transform;
            Vector2 before = rect.rect.size;
            for (int axis = 0; axis < 2; axis++)
            {
                float? size = Preferred(axis);
                if ((axis == 0 ? horizontalFit : verticalFit) == FitMode.PreferredSize && size.HasValue)
                    rect.SetSizeWithCurrentAnchors((RectTransform.Axis)axis, size.Value);
            }
            if (rect.rect.size != before)
            {
                foreach (EventSystems.UIBehaviour behaviour in GetComponents<EventSystems.UIBehaviour>())
                    behaviour.RectTransformDimensionsChanged();
            }
        }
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
