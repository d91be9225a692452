/*
 * Describes single rewards and shows them to the player one after another. AwardData holds one
 * reward's sid, uid, count and type string, and builds its ItemData only when first asked.
 * GetAwardManager is reached through a shared instance created on first use. It takes a reward
 * list, removes every entry whose sid yields a RoleData, queues those roles without duplicate
 * sids, and shows them one at a time, with each role window's close event starting the next step.
 * When the queue is empty, the stored final callback opens the award window with the remaining
 * entries.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using YoukiaCore;
using YoukiaUnity.GUI.AorUI.Core;
using YoukiaUnity.App;

public class AwardData
{
    /// <summary>
    /// 物品名称 e.g money silver
    /// 改为现在的奖励类型
    /// </summary>
    public String type = string.Empty;
    /// <summary>
    /// 数量 e.g money:1000 silver=10
    /// 改为  装备或者碎片 的数量
    /// 1 装备 2碎片  3大量碎片
    /// </summary>
    public int num;

    public long sid;

    public string uid;

    public List<string> TreasureAttrOffset;
    
    /// <summary>
    /// 首次奖励 
    /// </summary>
    public bool isFirst;
    
    public AwardData()
    {

    }

    public AwardData(string type,int num, long sid = 0 ,string uid = "")
    {
        this.type = type;
        this.num = num;
        this.sid = sid;
        this.uid = uid;
    }

    /// <summary>
    /// True only when type is longer than five characters and starts with "mail_": "mail_x" gives
    /// true, while exactly "mail_", a null type or an empty type gives false.
    /// </summary>
    public bool IsMailGet
    {
        get
        {
            if (string.IsNullOrEmpty(type)){
                return false;
            }
            if (type.Length <= 5)
            {
                return false;
            }
            return type.Substring(0, 5) == "mail_";
        }
    }

    private ItemData itemdata;

    /// <summary>
    /// Built from sid, uid and num on first read and then cached, so later changes to those fields
    /// do not change the returned object.
    /// </summary>
    public ItemData GetItemData
    {
        get
        {
            if (itemdata == null)
            {
                itemdata = ItemData.GetNewItemData(sid, uid, num);
            }
            return itemdata;
        }
    }
}


public class GetAwardManager
{
    /// <summary>
    /// 奖励数据的格式：PlayerModel.ParseAward 的 type（2：道具列表）
    /// </summary>
    public static class AwardGetType
    {
        public const int Borrow = 2;
    }

    private static GetAwardManager mInst;

    public static GetAwardManager Instance
    {
        get
        {
            if (mInst == null)
            {
                mInst = new GetAwardManager();
            }
            return mInst;
        }
    }

    /// <summary>
    /// Entries left for the final award window once role entries are removed; finalCallBack reads
    /// it when the chain ends.
    /// </summary>
    private List<AwardData> AwradList = new List<AwardData>();

    public GetAwardManager()
    {
        NeedShowRoleActionData = new Queue<RoleData>();
    }

    /// <summary>
    /// Converts ItemData to AwardData and hands off with a plain background; an empty list, the
    /// battle page or an active loading screen returns before any conversion.
    /// </summary>
    public void ShowGetAwardWindow(List<ItemData> list, string _btnName = null, CallBack _btnClick = null)
    {
        if (list.Count <= 0)
        {
            return;
        }
        if (ShowWindowManager.Instance.CurrentStage == Def.eWindowType.TS_BattlePage
        || LoadingController.IsShowLoading)
        {
            return;
        }

        ShowGetAwardWindow(ItemListToAwardList(list), _btnName, _btnClick, false);
    }

    /// <summary>
    /// 显示获得的名将卡或者碎片等
    /// </summary>
    /// <param name="list"></param>
    public void ShowGetAwardWindow(List<AwardData> list, string _btnName = null, CallBack _btnClick = null, bool _isBlackBG=false, int _Type = 0,bool isGift = false)
    {
        // Set before the early returns, so even a call that shows nothing changes the background
        // flag later hero windows read.
        IsNeedBlackHeroWindow = _isBlackBG;

        if (list.Count <= 0)
        {
            return;
        }
        if (ShowWindowManager.Instance.CurrentStage == Def.eWindowType.TS_BattlePage
         || LoadingController.IsShowLoading)
        {
            return;
        }

        // Clearing here drops any chain still pending from an earlier call.
        NeedShowRoleActionData.Clear();
        AwradList.Clear();
        AwradList.AddRange(list);

        // Walking backwards lets RemoveAt drop entries without shifting indices still to be
        // visited, and it enqueues roles in reverse list order. Example: [roleA, item, roleB]
        // leaves AwradList as [item] and queues roleB before roleA.
        for (int nIndex = (list.Count - 1); nIndex >= 0; nIndex--)
        {
            // A throwaway ItemData with count 1 is built only to test whether the sid belongs to a
            // role.
            ItemData nTempData = ItemData.GetNewItemData(list[nIndex].sid, null, 1);
            if (nTempData is RoleData)
            {
                RoleData nRoleData = nTempData as RoleData;
                if (!IsHasSameSIDRoleData(nRoleData, NeedShowRoleActionData))
                {
                    NeedShowRoleActionData.Enqueue(nRoleData);
                }

                AwradList.RemoveAt(nIndex);  // 武将包含的物品，不显示在奖励界面报奖
            }
        }

        // Runs once the role queue is empty. It first unhooks both close handlers so later closes
        // of those windows no longer advance this chain. It opens a window only if non-role
        // entries remain: _Type 0 picks GetAwardWindow with the gift flag, any other value picks
        // GetAwardWindow2.
        finalCallBack = () =>
        {
            YKApplication.Instance.GlobalEvent.RemoveEvent(eNameUI.HeroSummonView_Close, HeroSummonCallBack);
            YKApplication.Instance.GlobalEvent.RemoveEvent(eNameUI.ChiefAwardWindow_Close, ChiefAwardCallBack);
            if (AwradList.Count > 0)
            {
              
                if (_Type == 0)
                {
                    ShowWindowManager.Instance.OpenUIWindow(Def.eWindowType.GetAwardWindow, delegate(AorSwitchableUI window)
                    {
                        GetAwardWindow nWindow = window.transform.GetComponent<GetAwardWindow>();
                       
                    }, AwradList, _btnName, _btnClick,isGift);
                }
                else
                {

                    ShowWindowManager.Instance.OpenUIWindow(Def.eWindowType.GetAwardWindow2, delegate(AorSwitchableUI window)
                    {


                    }, AwradList, _btnName, _btnClick);
                }
              
            }
        };
        // Starts the chain; with no roles queued this calls finalCallBack at once.
        ShowQueueHeroAction(_isBlackBG);
    }

    Queue<RoleData> NeedShowRoleActionData;

    CallBack finalCallBack;

    /// <summary>
    /// 判断RoleData能否加入分享队列，重复武将不能加入分享队列
    /// </summary>
    /// <returns></returns>
    private bool IsHasSameSIDRoleData(RoleData _Data, Queue<RoleData> _RoleDatas)
    {
        // Duplicates are matched by sid only, so the first queued role with a sid, the one latest
        // in the list, is kept.
        foreach (RoleData nData in _RoleDatas)
        {
            if (nData.sid == _Data.sid)
                return true;
        }
        return false;
    }

    bool IsNeedBlackHeroWindow;

    /// <summary>
    /// Role on screen; both window openers read it, so ShowQueueHeroAction must set it first.
    /// </summary>
    RoleData topRoleData = null;

    /// <summary>
    /// Quality 3 or higher shows the summon window before the chief award window, lower quality
    /// only the chief award window; an empty queue ends with finalCallBack. The arguments are
    /// ignored.
    /// </summary>
    void ShowQueueHeroAction(params object[] _Args)
    {
        if (NeedShowRoleActionData.Count > 0)
        {
            topRoleData = NeedShowRoleActionData.Dequeue();

            if (topRoleData.Quality >= 3)
            {
                ShowHeroSummAction();
            }
            else
            {
                ShowChiefAwardAction();
            }
        }
        else
        {
            finalCallBack();
        }
    }

    void ShowHeroSummAction()
    {
        // Removing before adding keeps a single registration when several roles pass through this
        // window in one chain.
        YKApplication.Instance.GlobalEvent.RemoveEvent(eNameUI.HeroSummonView_Close, HeroSummonCallBack);
        YKApplication.Instance.GlobalEvent.AddEvent(eNameUI.HeroSummonView_Close, HeroSummonCallBack);

        ShowWindowManager.Instance.OpenUIWindow(Def.eWindowType.HeroSummonWindow, delegate(AorSwitchableUI _Ret)
        {
            AorButton.IsDisableAllBtn = false;
        }, topRoleData.baseConfig, false, IsNeedBlackHeroWindow);
    }

    private void HeroSummonCallBack(params object[] _Args)
    {
        // Keeps buttons disabled while switching to the chief award window, whose open callback
        // enables them again.
        AorButton.IsDisableAllBtn = true;
        ShowChiefAwardAction();
    }

    void ShowChiefAwardAction(params object[] _Args)
    {
        YKApplication.Instance.GlobalEvent.RemoveEvent(eNameUI.ChiefAwardWindow_Close, ChiefAwardCallBack);
        YKApplication.Instance.GlobalEvent.AddEvent(eNameUI.ChiefAwardWindow_Close, ChiefAwardCallBack);

        ShowWindowManager.Instance.OpenUIWindow(Def.eWindowType.ChiefAwardWindow, delegate(AorSwitchableUI _Ret)
        {
            AorButton.IsDisableAllBtn=false;
        }, topRoleData);
    }

    private void ChiefAwardCallBack(params object[] _Args)
    {
        // Buttons stay disabled only when another window still follows, either a queued role or
        // the final award window.
        if (NeedShowRoleActionData.Count > 0 || AwradList.Count > 0)
        {
            AorButton.IsDisableAllBtn = true;
        }
        ShowQueueHeroAction();
    }

    /// <summary>
    /// 把itemdata 转为 AwardData
    /// </summary>
    /// <param name="list"></param>
    /// <returns></returns>
    public List<AwardData> ItemListToAwardList(List<ItemData> list)
    {
        List<AwardData> awardlist = new List<AwardData>();

        // The type stays empty, so IsMailGet is false for these entries.
        for (int i = 0; i < list.Count; i++)
        {
            ItemData temp = list[i];
            AwardData adata = new AwardData();
            adata.sid = temp.sid;
            adata.num = temp.count;
            adata.uid = temp.uid;
            awardlist.Add(adata);
        }

        return awardlist;
    }
    public List<ItemData> AwardListToItemList(List<AwardData> list)
    {
        List<ItemData> itemlist = new List<ItemData>();
        // A null list yields an empty list instead of failing.
        if(list == null)
        {
            return itemlist;
        }
        for (int i = 0; i < list.Count; i++)
        {
            AwardData temp = list[i];
            ItemData item = ItemData.GetNewItemData(temp.sid, temp.uid, temp.num);
            itemlist.Add(item);
        }

        return itemlist;
    }

    /// <summary>
    /// 将份子卡数据转化为 奖励数据
    /// </summary>
    /// <returns></returns>
    public List<AwardData> ConfigArryToAwardList(long[][] list)
    {
        List<AwardData> awardlist = new List<AwardData>();

        // Each row must hold at least two values, read as sid then count; the count is cast to
        // int.
        for(int i=0;i<list.Length;i++)
        {
            long[] temp = list[i];
            AwardData adata = new AwardData();
            adata.sid = temp[0];
            adata.num = (int)temp[1];
            adata.uid = "";
            
            awardlist.Add(adata);
        }

        return awardlist;
    }
}
