/*
 * Lists the claim records of one red pack. Initialization finds the grid and close button and
 * reads the activity, recharge and item ids from the window's start arguments. It then asks
 * ActivityNet for the records. Each returned entry is an array of seconds, name and count. For
 * each entry a row prefab is loaded asynchronously, parented under the grid and filled through
 * RedPackRecordItem.
 */
using System;
using UnityEngine;
using YoukiaCore;
using YoukiaUnity.App;
using YoukiaUnity.GUI;
using YoukiaUnity.GUI.AorUI.layout;
using YoukiaUnity.Resource;
using UnityEngine.UI;
using FrameWork;

public class RedPackRecordWindow : GuiTreeController
{
    private Transform _grid;
    private AorButton _close;
    private AorWindowBase _window;
    private int activity_id;
    private int recharge_id;
    private Int64 item_id;

    protected override void Initialization()
    {
        base.Initialization();
        _grid = this.transform.Find("Window#/Scroll/VisibleView/Grid");
        _close = transform.Find("Window#/closeBtn").GetComponent<AorButton>();
        _close.onClick.AddListener(CloseView);
        _window = transform.GetComponent<AorWindowBase>();
        InitView();
    }

    private void InitView()
    {
        // These unboxing casts need the start arguments to be exactly int, int and Int64, in this
        // order.
        activity_id = (int)_window.StartArgs[0];
        recharge_id = (int)_window.StartArgs[1];
        item_id = (Int64)_window.StartArgs[2];
        GameNetBase.getNet<ActivityNet>().RedPackRecord(activity_id, recharge_id, item_id, UpdateView);
    }

    private void UpdateView(ErlArray array)
    {
        if (array.Value.Length == 0)
            return;

        for (int i = 0; i < array.Value.Length; i++)
        {
            // Stops at the first entry with fewer than three values, so no later entries are shown
            // either.
            if ((array.Value[i] as ErlArray).Value.Length < 3)
                break;
            int second = GameUtils.Str2Int((array.Value[i] as ErlArray).Value[0].getValueString());
            string name = (array.Value[i] as ErlArray).Value[1].getValueString();
            int count = GameUtils.Str2Int((array.Value[i] as ErlArray).Value[2].getValueString());
            string timeStr = GameUtils.GetTimeDescExtra(second);
            YKApplication.Instance.GetManager<ResourcesManager>().LoadObject("TSUprefabs/ChatView/RedPackRecordItem",
            (object obj) =>
            {
                if (obj == null) {
                return;
                }
                // The window can be destroyed before the load returns; Unity's null check is then
                // true, and the loaded object is destroyed instead of being parented.
                if (this == null)
                {
                UnityEngine.Object.Destroy((obj as FResourceRefKeeper).gameObject);
                return;
                }
                FResourceRefKeeper reward = obj as FResourceRefKeeper;
                reward.transform.SetParent(_grid.transform, false);
                // The constructor only sets the three texts; the instance is not kept.
                RedPackRecordItem item = new RedPackRecordItem(reward.transform, timeStr, name, count.ToString());
            });
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
    }

    private void CloseView()
    {
        ShowWindowManager.Instance.CloseUI(Def.eWindowType.RedPackRecordWindow);
    }
}

public class RedPackRecordItem
{
    public RedPackRecordItem(Transform _trans, string recordTime, string _userName, string ybNum)
    {
        _trans.Find("time").GetComponent<AorText>().text = recordTime;
        _trans.Find("name").GetComponent<AorText>().text = _userName;
        _trans.Find("count").GetComponent<AorText>().text = ybNum;
    }
}
