using UnityEngine;

namespace YoukiaUnity.GUI.AorUI.layout
{
    /// <summary>The bar of the Tencent currency; IsNeedAjustVipViewMoneyTitlePos marks it as shown in the VIP view, whose title it makes room for.</summary>
    public class TencentResView : MonoBehaviour
    {
        public bool IsNeedAjustVipViewMoneyTitlePos;
    }
}
