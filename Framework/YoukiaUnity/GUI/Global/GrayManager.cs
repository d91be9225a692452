using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Grays UI graphics by their colour (each keeps its own colour to get back), and readies texts for it.
/// In the global namespace: its callers import no namespace for it.
/// </summary>
public static class GrayManager
{
    private static readonly Dictionary<Graphic, Color> _colorsBeforeGray = new Dictionary<Graphic, Color>();
    private static readonly Regex _colorTags = new Regex("</?color[^>]*>");

    public static void SetGaryWithAllChildren(Transform root, bool gray)
    {
        foreach (Graphic graphic in root.GetComponentsInChildren<Graphic>(true))
        {
            SetGray(graphic, gray);
        }
    }

    /// <summary>Drops the rich-text colours of a text, so that its own colour (and so the gray) shows.</summary>
    public static void ProcessTextSetGray(Text text)
    {
        text.text = _colorTags.Replace(text.text, "");
    }

    internal static bool IsGray(Graphic graphic)
    {
        return _colorsBeforeGray.ContainsKey(graphic);
    }

    internal static void SetGray(Graphic graphic, bool gray)
    {
        if (gray == IsGray(graphic))
        {
            return;
        }
        if (gray)
        {
            Color c = graphic.color;
            _colorsBeforeGray[graphic] = c;
            float l = c.r * 0.299f + c.g * 0.587f + c.b * 0.114f;
            graphic.color = new Color(l, l, l, c.a);
        }
        else
        {
            graphic.color = _colorsBeforeGray[graphic];
            _colorsBeforeGray.Remove(graphic);
        }
    }
}
