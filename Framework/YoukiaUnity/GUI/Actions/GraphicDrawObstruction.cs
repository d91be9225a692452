using UnityEngine;
using YoukiaGame;
using YoukiaUnity.App;

namespace YoukiaUnity.GUI.Actions
{
    /// <summary>
    /// Put on a UI that covers the whole screen: while one is shown the scene behind is obstructed, which the game
    /// is told (GameEvent.GraphicsDrawObstructionChange, true / false) when the first one shows and the last one goes.
    /// </summary>
    public class GraphicDrawObstruction : MonoBehaviour
    {
        private static int _shown;

        private void OnEnable()
        {
            if (_shown++ == 0)
            {
                YKApplication.Instance.GlobalEvent.DispatchEvent(GameEvent.GraphicsDrawObstructionChange, true);
            }
        }

        private void OnDisable()
        {
            if (--_shown == 0)
            {
                YKApplication.Instance.GlobalEvent.DispatchEvent(GameEvent.GraphicsDrawObstructionChange, false);
            }
        }
    }
}
