/*
 * Fills one donation entry of a town window. For the resource at the given index of the town's
 * current level config, it shows the resource name, the cost and the awards, greys the button when
 * a limit is reached, and sends the donation. SetData must run after OnAwake, because it writes
 * into the Text and list components that OnAwake looks up. Two limits gate a donation: the
 * player's per-resource count from PlayerModel, used only when its maximum is above zero, and the
 * tile's own count. After the server accepts, the handler updates the local counters, deducts the
 * resource and asks the parent window to refresh.
 */
using System;
using System.Collections.Generic;
using YoukiaUnity.App;
using UnityEngine;
using UnityEngine.UI;
using YoukiaCore;

/// <summary>
/// 城镇捐赠项
/// </summary>
public class MapTownDonateItem :MonoSwitch
{
    private Text nameText;
    private Text desc;
    private MyScrollList awardScrollList;
    private AorButton btn1;  
    private Text btn1Name;
    private MapTownLvConfig townLvConfig;
    private MapTownTaskWindow parent;
    private MapTileTownData tileData;
    public override void OnAwake()
    {
        base.OnAwake();
        nameText = this.transform.Find("Title/Writing").GetComponent<Text>();
        desc = this.transform.Find("Description").GetComponent<Text>();
        awardScrollList = this.transform.Find("AwardScrollList").GetComponent<MyScrollList>();
        btn1 = this.transform.Find("Btn1").GetComponent<AorButton>();
        btn1Name = btn1.transform.Find("Writing").GetComponent<Text>();
    }
    protected override void Initialization()
    {
        base.Initialization();
    }

    public void SetData(MapTileTownData _tileData,int index,MapTownTaskWindow _parent)
    {
        parent = _parent;
        tileData = _tileData;
        MiniMapTownData showData = tileData.GetMiniMapData();
        townLvConfig = showData.GetCurrTownLvConfig();
        // index selects the same position in DonateResType, DonateResNum, DonateSids and
        // GetAwardList, so these are read in parallel.
        ResType restype = (ResType)(int)townLvConfig. DonateResType[index];
        string resTypeStr = Lang.get(restype.ToString());
        nameText.text = Lang.get("Map_TownDonate_Tip1", resTypeStr);
        desc.text = BriefTextPicHandler.GetPicString(restype)+"x"+townLvConfig.DonateResNum[index];
        BriefTextPicHandler.ShowLabel(desc);
        List<AwardData> awardItemData = townLvConfig.GetAwardList(index);
        // At the town's max level the 90801 award is dropped from the shown list, and only the
        // first matching entry is removed.
        if (showData.Lv == showData.config.maxlevel)
        {
            AwardData da= awardItemData.Find(_da => _da.sid == 90801);
            awardItemData.Remove(da);
        }
        awardScrollList.StartUpdataDragInfo(awardItemData.Count, (Transform t, int _index) =>
        {
            AwardData awardInfo = awardItemData[_index];
            t.GetComponent<ItemPref>().SetData(awardInfo);
        });
        // cantDonate ends true only when every applicable limit allows a donation, while canDonate
        // holds one check at a time. When both limits fail, the tile tip from the later check
        // overwrites the per-resource tip.
        bool cantDonate = true;
        bool canDonate = true;
        string cantDonateTipStr = string.Empty;
        int maxDonateNum = PlayerModel.Inst.GetTownMaxDonateCountByResType(restype);
        int currDonateNum = PlayerModel.Inst.GetTownCurrDonateCountByResType(restype);
        // A maximum of zero or less means no per-resource cap, so the count is not appended to the
        // title and this check is skipped.
        if (maxDonateNum>0)
        {
            nameText.text += Lang.get("Map_TownDonate_Tip2", currDonateNum,maxDonateNum);
            canDonate = currDonateNum < maxDonateNum;
            if (!canDonate)
            {
                cantDonateTipStr = Lang.get("Map_TownDonate_Tip3",Lang.get(restype.ToString()));
            }
            cantDonate = canDonate&cantDonate;
        }
        canDonate = tileData.CurrDonateNum < tileData.MaxDonnateCount;
        if (!canDonate)
        {
            cantDonateTipStr = Lang.get("Map_TownDonate_Tip8");
        }
        cantDonate = canDonate & cantDonate;

        btn1.SetGray(!cantDonate);
        // A fresh event replaces any earlier listener, so calling SetData again rebinds the
        // handler rather than stacking a second one.
        btn1.onClick = new Button.ButtonClickedEvent();
        //捐赠按钮
        btn1.onClick.AddListener(() =>
        {
            // The resource check runs before the limit check. The flag and tip used here are the
            // values captured when SetData ran.
            if (!PlayerModel.Inst.CheckCoinEnough(restype, townLvConfig.DonateResNum[index], true)) { return; }
            if (!cantDonate)
            {
                PopViewManager.Instance.ShowFloatView(cantDonateTipStr, 0.5f, 0f, false);
                return;
            }
            GameNetBase.getNet<MapTownNet>().MaprTownDonate(showData.SID, townLvConfig.DonateSids[index], _info => {
                bool showLvRefresh = false;
                // Element 0 of the reply holds the awards, and element 1 holds the tile's new
                // donation count as a string.
                ErlArray ea = (_info as ErlArray).Value[0] as ErlArray;
                string ServerReturnAward = Lang.get("Map_TownDonate_Tip4") + "\n";
                List<AwardData> ReAwardData = PlayerModel.Inst.ParseAward(ea, 2);
                for (int i = 0; i < ReAwardData.Count; i++)
                {
                    // A 90801 entry whose num is zero or negative is left out of the message.
                    if (ReAwardData[i].sid != 90801 || ReAwardData[i].num > 0)
                    {
                        ServerReturnAward += GameUtils.ItemListToNameAndNumStr(ReAwardData[i].sid, ReAwardData[i].num, '+');
                        if (i != ReAwardData.Count - 1)
                        {
                            ServerReturnAward += "\n";
                        }
                        if (ReAwardData[i].sid == 90801)
                        {
                            //检查熟悉度是否使等级发生变化
                            int lv = showData.GetLvByExp(showData.Exp - ReAwardData[i].num);
                            showLvRefresh = lv != showData.Lv;
                        }
                    }
                }
                if (showLvRefresh)
                {
                    ServerReturnAward += Lang.get("Map_TownDonate_Tip5",showData.config.name,showData.Lv);
                }
                PopViewManager.Instance.ShowFloatView(ServerReturnAward, 0.5f, 0f);
                // Local state changes only after the server replies: one more donation is counted
                // for this resource, the cost is removed and the parent is refreshed. The tile
                // count is taken from the server rather than incremented.
                PlayerModel.Inst.AddTownCurrDonateCountByResType(restype, 1);
                PlayerModel.Inst.UseCoinResource(restype, townLvConfig.DonateResNum[index]);
                parent.UpdateTownData();
                tileData.CurrDonateNum = GameUtils.Str2Int((_info as ErlArray).Value[1].getValueString());
            });
        });

    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
    }
}
