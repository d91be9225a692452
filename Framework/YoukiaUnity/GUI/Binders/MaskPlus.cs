using UnityEngine;

namespace YoukiaUnity.GUI.Binders
{
    /// <summary>Clips what is drawn under it to its rectangle while enabled (nothing is drawn here).</summary>
    public class MaskPlus : MonoBehaviour
    {
    }
}
