using UnityEngine;

namespace YoukiaUnity.GUI.AorUI.effects
{
    /// <summary>Marks a text that is drawn with a colour gradient (nothing is drawn here).</summary>
    public class Gradient : MonoBehaviour
    {
    }
}
