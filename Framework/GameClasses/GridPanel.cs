using UnityEngine;

namespace BattleContext
{
    /// <summary>
    /// 列表的格子面板（背包列表节点上的组件）
    /// </summary>
    public class GridPanel : MonoBehaviour
    {
    }
}
