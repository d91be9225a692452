/*
 * Holds two guild windows opened through ShowWindowManager, each reading its first start argument
 * in Initialization. SociatyDonateWindow fetches the target member's donation counts from the
 * server. It lists donatable bag items on the left and shows the selected item and the next
 * donation's cost on the right. After a confirmed donation it updates bag and currency locally and
 * rebuilds both panels. SociatyContributeWindow builds one panel per currency config and gates
 * each button by per-level limits and the model's remaining count. It applies rewards locally when
 * the server confirms and rebuilds its right panel when UpdateSociatyContributeWindow fires.
 */
using Skirmish;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Youkia;
using YoukiaCore;
using YoukiaUnity.App;
using YoukiaUnity.GUI;
using YoukiaUnity.Skin;
using YoukiaUnity.ResLoad;
using Core;
using System;
using System.Text;
using ItemSystem;

public class SociatyDonateWindow : GuiTreeController {

    AorButton m_close;

    GameObject m_Mask;

    SociatyMemberData m_SociatyMemberData;

    MyScrollList m_LeftMyScrollList;

    ItemPref m_currentItemPref;

    /// <summary>
    /// Total and used donation counts for the target member, both overwritten by the server reply
    /// in init. m_remainTimes is their difference, e.g. 5 - 2 = 3.
    /// </summary>
    int m_donateTimes = 5;
    int m_alreadyDonateTimes = 0;
    int m_remainTimes { get { return m_donateTimes - m_alreadyDonateTimes; } }

    /// <summary>
    /// Set while a donate request is in flight, so further confirms are ignored until the success
    /// or failure callback clears it.
    /// </summary>
    bool m_isDonating = false;

    Transform m_LeftInfo;
    Transform m_RightInfo;

    List<ItemData> m_leftDataList = new List<ItemData>();

    SociatySystemDonateConfig m_SociatySystemDonateConfig;

    Transform m_Transform;

    public override void OnAwake()
    {
        base.OnAwake();
        if (CommonModel.Inst.IsNeedAdapter)
        {
            CommonModel.Inst.SetFakeCenterPiovot(transform.Find("Window#").GetComponent<RectTransform>());
        }
    }

    protected override void Initialization()
    {
        base.Initialization();
        m_Transform = this.transform;
        // The first start argument is a SociatyMemberData naming the member who receives the
        // donation.
        m_SociatyMemberData = ShowWindowManager.Instance.GetStartArgs(Def.eWindowType.SociatyDonateWindow)[0] as SociatyMemberData;
        m_Mask = m_Transform.Find("Mask").gameObject;
        m_Mask.SetActive(false);

        Transform baseWindow = m_Transform.Find("Window#");
        m_close = baseWindow.Find("closeBtn").GetComponent<AorButton>();
        m_close.onClick.AddListener(Close);
        
        m_LeftInfo = m_Transform.Find("Window#/Panel/LeftInfo");
        m_RightInfo = m_Transform.Find("Window#/Panel/RightInfo");

        m_SociatySystemDonateConfig = ConfigManager.Instance.GetConfigFromDic<SociatySystemDonateConfig>(1);

        init();
    }

    void init()
    {
        // The reply is read as an ErlArray whose first value is the total donation count and whose
        // second is the used count. The left panel is built only after the reply arrives, so the
        // cost index and remaining times are known.
        GameNetBase.getNet<SociatySystemNet>().SociatyGetDonationInfo(m_SociatyMemberData.Uid, (object array) => { 
            ErlArray _donateInfo = array as ErlArray;
            m_donateTimes = GameUtils.Str2Int(_donateInfo.Value[0].getValueString());
            m_alreadyDonateTimes = GameUtils.Str2Int(_donateInfo.Value[1].getValueString());

            InitLeftInfoView(m_LeftInfo);
        });
    }

    void InitLeftInfoView(Transform root)
    {
        m_LeftMyScrollList = root.Find("Info/ItemPanel").GetComponent<MyScrollList>();

        // The whole list is replaced from the bag, so counts changed by a donation appear on the
        // next rebuild.
        m_leftDataList = BagManager.Inst.GetAllCanDealItemDataAddConfig();

        m_LeftMyScrollList.ItemLoadType = ScrollItemLoadType.All;
        m_LeftMyScrollList.StartUpdataDragInfo(m_leftDataList.Count, RefreshLeftItem, "TSUprefabs/Common/Items/BagItem");
        // Once the list has built its items, this auto-selects the first grid child, but only when
        // the list is not empty and nothing is selected yet. A rebuild after a donation therefore
        // keeps the existing selection reference.
        m_LeftMyScrollList.FirstInitItemFinish = () =>
        {
            if (m_leftDataList.Count > 0 && null == m_currentItemPref)
            {
                m_currentItemPref = m_LeftMyScrollList.transform.Find("Grid").GetChild(0).GetComponent<ItemPref>();
                m_currentItemPref.SetSelect(true);
                InitRightInfoView(m_RightInfo);
            }
        };
    }

    void InitRightInfoView(Transform root)
    {
        Text playerName = root.Find("Up/State/playerName").GetComponent<Text>();
        ItemPref currentItemPref = root.Find("Up/BagItem").GetComponent<ItemPref>();
        Text curName = root.Find("Up/name").GetComponent<Text>();
        Text itemHaveCount = root.Find("Up/ownCount").GetComponent<Text>();

        playerName.text = m_SociatyMemberData.name;

        Text cost = root.Find("Down/Cost/Text").GetComponent<Text>();
        AorButton btn = root.Find("Down/BtnDonate").GetComponent<AorButton>();
        Text title = root.Find("Down/Title/Text").GetComponent<Text>();

        // The cost is looked up by how many donations are already used. With 2 used, the third
        // entry of CostWithTimes is shown, and the same entry is later charged.
        int tempCost = m_SociatySystemDonateConfig.CostWithTimes[m_alreadyDonateTimes];
        cost.text = tempCost.ToString();
        title.text = Lang.get("SociatyDonateWindow_1") + m_remainTimes+"/"+ m_donateTimes;
        if (null != m_currentItemPref)
        {
            currentItemPref.SetData(m_currentItemPref.CurrentItemData);
            currentItemPref.ShowName(false, false, null);
            currentItemPref.ShowCount(false);
            curName.color = GameUtils.GetColorByQuality(m_currentItemPref.CurrentItemData.baseData.quality);
            curName.text = m_currentItemPref.CurrentItemData.name;
            itemHaveCount.text = Lang.get("SociatyDonateWindow_2");

            // Listeners are cleared on each rebuild, so switching items or donating again does not
            // stack confirm handlers.
            btn.onClick.RemoveAllListeners();
            // The button is grayed when no donations remain or the selected item has no stock. The
            // click handler is attached only in the opposite case, so a gray button does nothing.
            btn.SetGray(m_remainTimes == 0 || !(m_currentItemPref.CurrentItemData.count > 0));
            if (m_remainTimes > 0 && m_currentItemPref.CurrentItemData.count > 0)
            {
                GameUtils.JustAddOneButtonEvent(btn, () =>
                {
                    string name = ColorTools.HandlerTextAddColorForquality(m_currentItemPref.CurrentItemData.baseData.quality, m_currentItemPref.CurrentItemData.name);
                    // tempCost is captured here, so the confirm text shows the cost computed for
                    // this build of the panel.
                    PopViewManager.Instance.ShowPopView(Lang.get("Tips_SociatyDonateConfirm", tempCost, m_SociatyMemberData.name, name), "", "", "", (arg) =>
                    {
                        SendDonate();
                    });
                });
            }
        }
        else
        {
            currentItemPref.SetData(null);
            curName.text = "";
            itemHaveCount.text = "";
        }
    }

    void SendDonate()
    {
        if (m_isDonating)
        {
            return;
        }

        // Before sending, checks that the member is still in the player's guild data. If not, a
        // notice is floated and the window closes without a request.
        if (SociatySystemModel.Inst.MySociatyData.GetMemberByUid(m_SociatyMemberData.Uid) == null)
        {
            PopViewManager.Instance.ShowFloatView(m_SociatyMemberData.name + Lang.get("SociatyDonateWindow_3"));
            Close();
            return;
        }

        StringBuilder content = new StringBuilder();
        // The request content is "sid,1": one unit of the selected item.
        content.Append(m_currentItemPref.CurrentItemData.sid+","+1);

        m_isDonating = true;
        GameNetBase.getNet<SociatySystemNet>().SociatyDonateItem(m_SociatyMemberData.Uid, content.ToString(), ()=>
        {
            m_isDonating = false;
            // On success, the bag and the Rmb balance are updated locally. The cost is read before
            // m_alreadyDonateTimes is incremented, so the charged amount matches the one shown.
            // Both panels are then rebuilt from the new state.
            BagManager.Inst.RemoveItemData(m_currentItemPref.CurrentItemData, 1);

            PlayerModel.Inst.UseCoinResource(ResType.Res_Rmb, m_SociatySystemDonateConfig.CostWithTimes[m_alreadyDonateTimes]);
            m_alreadyDonateTimes++;

            InitLeftInfoView(this.m_LeftInfo);
            InitRightInfoView(this.m_RightInfo);

            PopViewManager.Instance.ShowFloatView(Lang.get("SociatyDonateWindow_4"));
        }, () =>
        {
            // On failure, the flag is cleared and init re-fetches the counts from the server,
            // which rebuilds the left panel.
            m_isDonating = false;
            init();
        });
    }

    void RefreshLeftItem(Transform t, int index)
    {
        ItemPref _ItemPref = t.GetComponent<ItemPref>();

        _ItemPref.SetData(m_leftDataList[index]);
        _ItemPref.ShowName(false, false, null);
        // Items with a zero count are grayed and given an explicit "0" label.
        if (m_leftDataList[index].count <= 0)
        {
            _ItemPref.SetItemGray(true);
            _ItemPref.SetCount("0", TextAnchor.MiddleRight);
        }
        else
        {
            _ItemPref.SetItemGray(false);
        }

        _ItemPref.SetClick((GameObject go) =>
        {
            // A click switches the selection only when one already exists and the clicked item
            // differs. It then refreshes the right panel for the new item.
            if (null != m_currentItemPref && m_currentItemPref != _ItemPref)
            {
                m_currentItemPref.SetSelect(false);
                _ItemPref.SetSelect(true);
                m_currentItemPref = _ItemPref;
                InitRightInfoView(m_RightInfo);
            }            
        }, true);

        // A count of exactly one is set explicitly as "1" before ShowCount.
        if (m_leftDataList[index].count == 1)
        {
            _ItemPref.SetCount("1", TextAnchor.MiddleRight);
        }

        _ItemPref.ShowCount(true);
    }

    void Close()
    {
        ShowWindowManager.Instance.CloseUI(Def.eWindowType.SociatyDonateWindow);
    }
}

/// <summary>
/// 家族贡献
/// </summary>
public class SociatyContributeWindow : GuiTreeController
{

    AorButton m_close;

    GameObject m_Mask;

    /// <summary>
    /// Guild data passed as the first start argument. Its Level indexes every per-level array in
    /// the contribution configs, and its Exp and ContributionTimesDic are updated locally after
    /// each contribution.
    /// </summary>
    SociatyData m_SociatyData;

    AorRawImage m_AorRawImage;

    Transform m_RightUpInfoPanel;
    Transform m_RightDownInfoPanel;

    Text m_Des;

    Transform m_Transform;

    public override void OnAwake()
    {
        base.OnAwake();
        
        if (CommonModel.Inst.IsNeedAdapter)
        {
            CommonModel.Inst.SetFakeCenterPiovot(transform.Find("Window#").GetComponent<RectTransform>());
        }
        m_Transform = this.transform;
        m_Mask = m_Transform.Find("Mask").gameObject;
        Transform baseWindow = m_Transform.Find("Window#");
        m_close = baseWindow.Find("closeBtn").GetComponent<AorButton>();
        m_close.onClick.AddListener(Close);

        Transform leftInfo = baseWindow.Find("Panel/LeftInfo/Info");
        m_AorRawImage = leftInfo.Find("Image").GetComponent<AorRawImage>();
        m_Des = leftInfo.Find("Text").GetComponent<Text>();

        Transform rightinfo = baseWindow.Find("Panel/RightInfo");
        m_RightUpInfoPanel = rightinfo.Find("UpInfo");
        m_RightDownInfoPanel = rightinfo.Find("DownInfo");
    }

    protected override void Initialization()
    {
        base.Initialization();
        m_SociatyData = ShowWindowManager.Instance.GetStartArgs(Def.eWindowType.SociatyContributeWindow)[0] as SociatyData;
        m_Mask.SetActive(false);

        InitLeftInfoView();

        InitRightInfoView();

        // OnDestroy removes this listener with the same handler, so the event stops calling into a
        // destroyed window.
        Main.Inst.GlobalEvent.AddEvent(eNameUI.UpdateSociatyContributeWindow, InitRightInfoView);
    }

    void InitLeftInfoView()
    {
        m_AorRawImage.LoadImage("Textures/SociatySystem/SociatyContributeBack");

        m_Des.text = Lang.get("SociatyContributeWindow_1");
    }

    /// <summary>
    /// Takes event arguments only so it can be registered as a global event handler, and ignores
    /// them. The Res_Money config fills the upper panel and the Res_Rmb config the lower one, each
    /// looked up by the enum's integer value.
    /// </summary>
    void InitRightInfoView(params object[] args)
    {
        SociatySystemContributeConfig silverConfig = ConfigManager.Instance.GetConfigFromDic<SociatySystemContributeConfig>((long)ResType.Res_Money.GetHashCode(), null);
        initInfo(m_RightUpInfoPanel, silverConfig);

        SociatySystemContributeConfig goldConfig = ConfigManager.Instance.GetConfigFromDic<SociatySystemContributeConfig>((long)ResType.Res_Rmb.GetHashCode(), null);
        initInfo(m_RightDownInfoPanel, goldConfig);
    }

    void initInfo(Transform root, SociatySystemContributeConfig config)
    {
        // config.id serves both as the ResType of the paid currency and as the ItemConfig key for
        // its display name.
        ResType type = (ResType)(int)config.id;
        Text title = root.Find("title/Text").GetComponent<Text>();
        string titleStr = ConfigManager.Instance.GetConfigFromDic<ItemConfig>(config.id).name + " "+ Lang.get("SociatyContributeWindow_2");
        title.text = titleStr;
        Text _infoTip = root.Find("title/Tip").GetComponent<Text>();
        RefreshDonateLimitTip(_infoTip, type, titleStr);

        Transform grid = root.Find("DesRoot/Grid");
        grid.GetChild(0).GetComponent<Text>().text = (Lang.get("SociatyContributeWindow_3") + " " + config.getExp[m_SociatyData.Level]);
        grid.GetChild(1).GetComponent<Text>().text = (Lang.get("SociatyContributeWindow_4")  + " " + config.getContribution[m_SociatyData.Level]);
        grid.GetChild(2).GetComponent<Text>().text = (Lang.get("Res_SociatyCoin")            + " " + config.getCoin[m_SociatyData.Level]); 

        AorImage imgCost = root.Find("Cost/Image").GetComponent<AorImage>();
        Text textCost = root.Find("Cost/Text").GetComponent<Text>();
        imgCost.LoadImage("Ui/Common_New/Common_New_RGB", GameUtils.GetResSpriteNameByType_2(type));
        textCost.text = config.Cost[m_SociatyData.Level].ToString();

        GameObject textLimitOne = root.Find("Text").gameObject;
        textLimitOne.SetActive(false);

        AorButton btnOnce = root.Find("BtnOnce").GetComponent<AorButton>();
        btnOnce.onClick.RemoveAllListeners();
        // When this currency's contribution count has reached the level's maximum, the button is
        // hidden, the limit text is shown and no handler is attached.
        if (m_SociatyData.ContributionTimesDic[(int)config.id] >= config.ContributeTimesMax[m_SociatyData.Level])
        {
            btnOnce.gameObject.SetActive(false);
            textLimitOne.SetActive(true);
            return;
        }

        btnOnce.gameObject.SetActive(true);
        // Whether the model still allows donating is read once, when the panel is built. The click
        // handler uses that captured value to either show a tip or send the request.
        bool _canDonate = SociatySystemModel.Inst.CurrLeftDonateNum(type) > 0;
        btnOnce.SetGray(!_canDonate);

        GameUtils.JustAddOneButtonEvent(btnOnce, () =>
        {
            if (!_canDonate)
            {
                PopViewManager.Instance.ShowFloatView(Lang.get("Tips_SociatyDonate3", titleStr));
                return;
            }
            GameNetBase.getNet<SociatySystemNet>().SociatyContribution((int)config.id, 1, (info) =>
            {
                // On success, contribution and guild coin rewards are added, the cost is deducted
                // and guild Exp is raised, all from the arrays at the current Level. Awards parsed
                // from the first reply value are then shown.
                PlayerModel.Inst.AddCoinResource(ResType.Res_SociatyContribute, config.getContribution[m_SociatyData.Level]);
                PlayerModel.Inst.AddCoinResource(ResType.Res_SociatyCoin, config.getCoin[m_SociatyData.Level]);
                PlayerModel.Inst.UseCoinResource((ResType)(int)config.id, config.Cost[m_SociatyData.Level]);
                m_SociatyData.Exp += config.getExp[m_SociatyData.Level];
                ErlArray trans = (info as ErlArray).Value[0] as ErlArray;
                List<AwardData> awardList = PlayerModel.Inst.ParseAward(trans);
                GetAwardManager.Instance.ShowGetAwardWindow(awardList);
                m_SociatyData.ContributionTimesDic[(int)config.id]++;
                // The panel is rebuilt with the incremented count, which hides the button once the
                // maximum is reached.
                initInfo(root, config);
                PopViewManager.Instance.ShowFloatView(Lang.get("SociatyContributeWindow_5"));
                // The second reply value is the new remaining donate count. The tip is written
                // again afterward because the rebuild above ran before the model was updated.
                int donateNum = GameUtils.Str2Int((info as ErlArray).Value[1].getValueString());
                SociatySystemModel.Inst.ChangeDonateNum(type, donateNum);
                RefreshDonateLimitTip(_infoTip, type, titleStr);
            });
        });
    }

    void RefreshDonateLimitTip(Text _infoTip, ResType _resType, string titleStr) {
        int num = SociatySystemModel.Inst.CurrLeftDonateNum(_resType);
        string numStr = num.ToString();
        // A remaining count of zero is shown in red.
        if (num == 0) { numStr = ColorTools.HandlerTextAddColor(ColorTools.Qulity_red, numStr.ToString()); }
        _infoTip.text = Lang.get("Tips_SociatyDonate2", titleStr, numStr);
    }

    void Close()
    {
        ShowWindowManager.Instance.CloseUI(Def.eWindowType.SociatyContributeWindow);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        Main.Inst.GlobalEvent.RemoveEvent(eNameUI.UpdateSociatyContributeWindow, InitRightInfoView);
    }
}
