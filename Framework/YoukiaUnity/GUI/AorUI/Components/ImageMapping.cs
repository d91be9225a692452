using UnityEngine;
using UnityEngine.UI;

namespace YoukiaUnity.GUI.AorUI.Components
{
    /// <summary>Shows on its Image the sprite of Sprites that Index picks (states of an icon).</summary>
    public class ImageMapping : MonoBehaviour
    {
        public Sprite[] Sprites;

        public int Index
        {
            set { GetComponent<Image>().sprite = Sprites[value]; }
        }
    }
}
