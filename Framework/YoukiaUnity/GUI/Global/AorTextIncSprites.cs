using System;
using System.Text.RegularExpressions;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// The kit's rich text with links (&lt;a href=...&gt;...&lt;/a&gt;, drawn in _href_Color) and inline sprites.
/// On Awake it hands the text it was made with (its key) to OnAwake, like AorText. A click on the text is a click on
/// its link (on the first one: no glyphs are laid out to tell the links apart).
/// In the global namespace: most callers import no namespace for it.
/// </summary>
public class AorTextIncSprites : Text, IPointerClickHandler
{
    public class HrefClickEvent : UnityEvent<string>
    {
    }

    private static readonly Regex _href = new Regex(@"<a href=([^>\n\s]+)>(.*?)(</a>)", RegexOptions.Singleline);

    public static Action<string, AorTextIncSprites> OnAwake;

    public string _href_Color = "blue";
    public HrefClickEvent onHrefClick = new HrefClickEvent();

    protected override void Awake()
    {
        base.Awake();
        if (OnAwake != null)
        {
            OnAwake(text, this);
        }
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        Match link = _href.Match(text);
        if (link.Success)
        {
            onHrefClick.Invoke(link.Groups[1].Value);
        }
    }
}
