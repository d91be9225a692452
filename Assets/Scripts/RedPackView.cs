/*
 * Red packet panel that lists the reward items of the spring red-packet activity, plus close and
 * recharge buttons. Initialization wires the buttons, looks up the activity by script name and
 * calls Init. Init reads an award config id from a global definition and picks the award row: row
 * 0 by default, or row 1 on iOS when it exists. It then loads one item prefab per reward entry
 * asynchronously and places each one in the grid as its load completes.
 */
using YoukiaUnity;
using YoukiaUnity.App;
using YoukiaUnity.Resource;
using YoukiaUnity.GUI;
using YoukiaCore;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 红包面板
/// </summary>
public class RedPackView : GuiTreeController
{
    /// <summary>
    /// 关闭按钮
    /// </summary>
    AorButton _closeBtn;
    /// <summary>
    /// 充值按钮
    /// </summary>
    AorButton _rechargeBtn;
    /// <summary>
    /// item grid
    /// </summary>
    Transform _grid;

    RedPackActivityData activityData;

    /// <summary>
    /// 初始化
    /// </summary>
    override protected void Initialization()
    {
        base.Initialization();
        _closeBtn = this.transform.Find("closeBtn").GetComponent<AorButton>();
        _closeBtn.onClick.AddListener(CloseView);
        _rechargeBtn = this.transform.Find("Btn_Recharge").GetComponent<AorButton>();
        _rechargeBtn.onClick.AddListener(OnBtnRechargeClick);
        _grid = transform.Find("Item/ItemList/Grid");
        // Null if the activity is missing or is not a RedPackActivityData; the load callbacks
        // below read activityData and would then fail.
        activityData = ActivityModel.Inst.GetActivityByScriptName("active_spring_red_packet") as RedPackActivityData;
        Init();
    }

    void Init()
    {
        int globalValue = GameUtils.Str2Int(GameUtils.GetGlobalDef(GlobalDef.RedPack));
        string[][] shopConfig = ConfigManager.Instance.GetConfigFromDic<AwardConfig>(globalValue).awards;
        string[] show_award = shopConfig[0];
        //iOS 平台使用另一组奖励
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            // Row 1 replaces row 0 only when it exists and is non-null; otherwise iOS shows the
            // same rewards as other platforms.
            if (shopConfig.Length > 1 && shopConfig[1] != null)
                show_award = shopConfig[1];
        }

        for (int i = 0; i < show_award.Length; i++)
        {
            // The copy is needed because a C# for-loop shares one variable across iterations;
            // without it, every callback would read the final value of i and go past the end of
            // the array.
            int _index = i;
            YKApplication.Instance.GetManager<ResourcesManager>().LoadObject("TSUprefabs/BagView/OnlyBagItem", delegate (object obj)
            {
                if (obj == null)
                {
                    return;
                }
                // The view may be destroyed before the load finishes. Unity's overloaded ==
                // reports that as null, and the loaded object is destroyed so it is not left
                // orphaned.
                if (this == null)
                {
                    GameObject.Destroy((obj as FrameWork.FResourceRefKeeper).gameObject);
                    return;
                }
                // Each entry is parsed once as a long for the item id and once as an int for the
                // activity lookup; both throw if the string is not numeric.
                ItemData item_data = ItemData.GetNewItemData(long.Parse(show_award[_index]));
                item_data.redpackActivityUid = activityData.GetActivityIDForItemID(int.Parse(show_award[_index]));

                var itemTran = (obj as FrameWork.FResourceRefKeeper).transform;
                // Passing false keeps the prefab's local layout under the grid instead of keeping
                // its world position.
                itemTran.SetParent(_grid.transform, false);
                itemTran.GetComponent<ItemPref>().SetData(item_data, true, true);
            });
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
    }

    void OnBtnRechargeClick()
    {
        FunctionGuide.Instance.GuideRecharge();
    }

    /// <summary>
    /// 关闭
    /// </summary>
    void CloseView()
    {
        ShowWindowManager.Instance.CloseUI(Def.eWindowType.RedPackView);
    }
}
