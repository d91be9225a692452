using UnityEngine;

namespace YoukiaCore
{
    /// <summary>The root that the sprites of the battle scene are kept under; made on first use.</summary>
    public class YKSpriteManager : MonoBehaviour
    {
        private static YKSpriteManager _instance;

        public static YKSpriteManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new GameObject("YKSpriteManager").AddComponent<YKSpriteManager>();
                }
                return _instance;
            }
        }
    }
}
