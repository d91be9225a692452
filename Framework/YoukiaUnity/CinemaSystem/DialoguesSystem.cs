using UnityEngine;

namespace YoukiaUnity.CinemaSystem
{
    /// <summary>The dialogue box a story act shows beside its clip.</summary>
    public class DialoguesSystem : MonoBehaviour
    {
    }
}
