/*
 * Searches sociaties by name over the network and lets the user pick one from the results. The
 * start arguments give the item button label and the click callback. OnSearchClick rejects a
 * repeated, blank or disallowed query, clears the results and sends the search. The reply's
 * entries are parsed into TempSociatyData, and UpdateView fills the scroll list with them. A
 * sociaty is selectable only while the imperial edict model has no edict data for its uid.
 */
using UnityEngine;
using YoukiaUnity.GUI;
using System;
using System.Collections.Generic;
using UnityEngine.UI;

public class MonarchSelectSociatyView : GuiTreeController
{
    AorButton closeBtn;
    Text titleText;
    InputField intput;
    AorButton seachBtn;
    MyScrollList scrollList;
    GameObject middleTip;
    string itemBtnName;
    /// <summary>
    /// Results of the latest search; cleared before each request and filled when the reply arrives.
    /// </summary>
    List<TempSociatyData> dataList;
    YoukiaCore.CallBack<string> itemBtnClick;
    public override void OnAwake()
    {
        base.OnAwake();
        if (CommonModel.Inst.IsNeedAdapter)
        {
            CommonModel.Inst.SetFakeCenterPiovot(transform.Find("Background").GetComponent<RectTransform>());
            CommonModel.Inst.SetFakeCenterPiovot(transform.Find("closeBtn").GetComponent<RectTransform>());
            CommonModel.Inst.SetFakeCenterPiovot(transform.Find("search").GetComponent<RectTransform>());
            CommonModel.Inst.SetFakeCenterPiovot(transform.Find("SociatyMember").GetComponent<RectTransform>());
        }
        Transform m_transRoot = transform;
        closeBtn = m_transRoot.Find("closeBtn").GetComponent<AorButton>();
        closeBtn.onClick.AddListener(Close);
        titleText = m_transRoot.Find("Background/Top/Txt_Title").GetComponent<Text>();
        intput = m_transRoot.Find("search/InputField").GetComponent<InputField>();
        seachBtn = m_transRoot.Find("search/Btn").GetComponent<AorButton>();
        scrollList = m_transRoot.Find("SociatyMember").GetComponent<MyScrollList>();
        middleTip = m_transRoot.Find("MiddleTip").gameObject;
    }

    protected override void Initialization()
    {
        base.Initialization();
        dataList = new List<TempSociatyData>();
        object[] objs = ShowWindowManager.Instance.GetStartArgs(Def.eWindowType.MonarchSelectSociatyView);
        itemBtnName = objs[0] as string;
        itemBtnClick = objs[1] as YoukiaCore.CallBack<string>;

        // Replacing the event instead of only adding a listener drops any earlier search handler,
        // so one click sends one search.
        seachBtn.onClick = new Button.ButtonClickedEvent();
        seachBtn.onClick.AddListener(OnSearchClick);
    }

    /// <summary>
    /// The last query text that was sent; it is set before the reply arrives.
    /// </summary>
    string LastSearchInfo;
    void OnSearchClick()
    {
        // Clicking again with unchanged text sends nothing.
        if (LastSearchInfo == intput.text)
        {
            return;
        }
        // Only ' ' is stripped for this check, so an input of only spaces is ignored.
        if (string.IsNullOrEmpty(intput.text.Replace(" ", "")))
        {
            return;
        }
        // Text with spaces is rewritten and no search is sent; the user must click again to search
        // with the new text.
        if (DenyWordModel.Instance.IsExistSpace(intput.text))
        {
            PopViewManager.Instance.ShowFloatView(Lang.get("Tips_HasDenyWord_SpecialCharcter"), 0.5f);
            intput.text = DenyWordModel.Instance.ReplaceSpace(intput.text);
            return;
        }
        // Likewise, special characters are replaced in the input and the search is skipped for
        // this click.
        if (DenyWordModel.Instance.HasSpecialCharcter(intput.text))
        {
            //有敏感字符
            intput.text = DenyWordModel.Instance.ReplaceSpecialCharcter(intput.text);
            PopViewManager.Instance.ShowFloatView(Lang.get("Tips_HasDenyWord_SpecialCharcter"), 0.5f);
            return;
        }
        LastSearchInfo = intput.text;
        dataList.Clear();
        GameNetBase.getNet<MonarchNet>().SearchSociaty(intput.text, (erlArray) =>
        {
            // Each reply entry is an ErlArray holding uid, name and country at indexes 0, 1 and 2.
            for (int i = 0; i < erlArray.Value.Length; i++)
            {
                ErlArray arr = erlArray.Value[i] as ErlArray;
                dataList.Add(new TempSociatyData(arr));
            }
            UpdateView();
        });
    }

    class TempSociatyData
    {
        public readonly string uid;
        public readonly string name;
        public readonly PlayerCountry country;
        /// <summary>
        /// Evaluated on each read, so both the gray state and the click check use the model's
        /// current state.
        /// </summary>
        public bool canSelect { get { return ImperialEdictModel.Inst.GetImperialEdictDataBySociatyUid(uid) == null; } }
        public TempSociatyData(ErlArray arr)
        {
            uid = arr.Value[0].getValueString();
            name = arr.Value[1].getValueString();
            // The country arrives as a string and is parsed to an int before the enum cast.
            country = (PlayerCountry)GameUtils.Str2Int(arr.Value[2].getValueString());
        }
    }

    void UpdateView()
    {
        // The middle tip appears only when the search returned nothing.
        middleTip.SetActive(dataList.Count == 0);
        scrollList.StartUpdataDragInfo(dataList.Count, (Transform _trans, int _index) =>
        {
            TempSociatyData _data = dataList[_index];
            Transform root = _trans.Find("root");
            root.Find("Txt_1").GetComponent<Text>().text = _data.name;
            root.Find("Txt_2").GetComponent<Text>().text = GameUtils.GetCountryName(_data.country);
            root.Find("Btn/Text").GetComponent<Text>().text = itemBtnName;
            AorButton btn = root.Find("Btn").GetComponent<AorButton>();
            btn.SetGray(!_data.canSelect);
            // A fresh event keeps only this fill's handler on a reused item transform.
            btn.onClick = new Button.ButtonClickedEvent();
            btn.onClick.AddListener(delegate ()
            {
                // Re-checked at click time, because the edict state may have changed since the
                // item was filled.
                if (!_data.canSelect)
                {
                    PopViewManager.Instance.ShowFloatView(Lang.get("Monarch_Tip_12"), 0.5f);
                    return;
                }
                if (itemBtnClick != null)
                {
                    itemBtnClick(_data.uid);
                }
            });
        });
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
    }

    void Close()
    {
        ShowWindowManager.Instance.CloseUI(Def.eWindowType.MonarchSelectSociatyView);
    }
}
