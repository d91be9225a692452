using System;
using UnityEngine.UI;

/// <summary>
/// The kit's text. On Awake it hands the text it was made with (its key) to OnAwake, which the game sets to put in
/// the localised string. In the global namespace: most callers import no namespace for it.
/// </summary>
public class AorText : Text
{
    public static Action<string, AorText> OnAwake;

    /// <summary>Extra room between letters, in pixels.</summary>
    public int spacing;

    protected override void Awake()
    {
        base.Awake();
        if (OnAwake != null)
        {
            OnAwake(text, this);
        }
    }
}
