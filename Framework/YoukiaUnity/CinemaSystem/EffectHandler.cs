using UnityEngine;

namespace YoukiaUnity.CinemaSystem
{
    /// <summary>Holds the effects a clip spawns under it; EffectDispose removes them.</summary>
    public class EffectHandler : MonoBehaviour
    {
        public void EffectDispose()
        {
            for (int i = transform.childCount - 1; i >= 0; i--)
                Destroy(transform.GetChild(i).gameObject);
        }
    }
}
