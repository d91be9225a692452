/*
 * Shows the player's Res_Rmb count in the child Res1 and refreshes it on every global OnResUpdate
 * event. The handler is registered in Initialization and removed in OnDestroy. The icon at
 * Res1/Image serves as a screen anchor and can be made to pulse.
 */
using DG.Tweening;
using UnityEngine;
using YoukiaCore;
using YoukiaUnity.App;
using YoukiaUnity.GUI.AorUI;

/// <summary>
/// 主界面顶部的元宝栏（与资源栏 ResTitleView 同样布局：Res1 为数字，其下 Image 为图标）
/// </summary>
public class MoneyTitleView : MonoSwitch
{
    public bool IsNeedAjustVipViewMoneyTitlePos = false;

    protected override void Initialization()
    {
        base.Initialization();
        // The first refresh shows the current count before any event arrives.
        OnResUpdate();
        YKApplication.Instance.GlobalEvent.AddEvent(eName.OnResUpdate, OnResUpdate);
    }

    protected override void OnDestroy()
    {
        // Removing the handler keeps the global event from calling into a destroyed view.
        YKApplication.Instance.GlobalEvent.RemoveEvent(eName.OnResUpdate, OnResUpdate);
        base.OnDestroy();
    }

    /// <summary>
    /// 元宝数（Res1）随资源变化刷新
    /// </summary>
    void OnResUpdate(params object[] args)
    {
        transform.Find("Res1").GetComponent<UnityEngine.UI.Text>().text = GameUtils.ResCountToString(PlayerModel.Inst.GetCoinCount(ResType.Res_Rmb));
    }

    Transform Icon
    {
        get { return transform.Find("Res1/Image"); }
    }

    /// <summary>
    /// 图标的屏幕坐标（收获动画飞向这里）；没有图标时在屏幕外
    /// </summary>
    public Vector2 GetResIconScreenAnchorPosition(ResType _ResType)
    {
        Transform icon = Icon;
        if (icon == null)
        {
            // A far off-screen point is returned instead of null, so callers always get a
            // position.
            return new Vector2(-10000, -10000);
        }
        // The conversion goes through the UI camera, so the result is in that camera's screen
        // pixels.
        return YKApplication.Instance.GetManager<AorUIManager>().UICamera.WorldToScreenPoint(icon.position);
    }

    /// <summary>
    /// 收到时图标闪一下（放大再还原）
    /// </summary>
    public void ShiningResIcon(ResType _ResType)
    {
        Transform icon = Icon;
        // Two yoyo loops scale the icon to 1.2 in 0.05 s and back again. Setting scale 1
        // afterwards clears any leftover difference.
        icon.DOScale(1.2f, 0.05f).SetLoops(2, LoopType.Yoyo).OnComplete(() =>
        {
            icon.DOScale(1f, 0.01f);
        });
    }
}
