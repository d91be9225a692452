/*
 * Shows a window that lists saved map positions, filtered by category tabs. Each row in the scroll
 * list lets the player jump to, share, delete or rename its entry. Initialization reads an
 * optional map view from the window's start arguments and builds the tab labels: a whole-list tab
 * at index 0, then one label per category. It then hands OnTypeClick to the tag manager.
 * OnTypeClick fills the shared dataList and calls RefreshView, and the scroll list calls
 * RefreshItem once per visible row. RefreshView and RefreshItem depend on a tab click having set
 * dataList first.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using YoukiaUnity.GUI;

public class FavoriteWindowController : GuiTreeController
{
    AorButton m_close;
    MapTileView mapView;

    PageTagManager pageTag;
    MyScrollList scrollList;

    List<FavoriteMapPosData> dataList;

    Text Title;
    int nowTagType = 0;
    protected override void Initialization()
    {
        base.Initialization();

        m_close = transform.Find("closeBtn").GetComponent<AorButton>();
        m_close.onClick.AddListener(Close);

        scrollList = transform.Find("ListPanel/ScrollList").GetComponent<MyScrollList>();

        object[] objs = ShowWindowManager.Instance.GetStartArgs(Def.eWindowType.FavoriteWindow);

        if(objs != null && objs.Length > 0 && objs[0] is MapTileView)
        {
            mapView = (objs[0] as MapTileView);
        }

        pageTag = transform.Find("LeftPageTagPref").GetComponent<PageTagManager>();

        //第一个位置不需要区分类型。所以提前生成
        var list = GetTypeNameList;
        // Index 0 is added by hand because GetTypeNameList has no whole-list entry, so tab
        // positions after it line up with OnTypeClick's index.
        list.Insert(0, Lang.Get("BagScreenName_0"));

        pageTag.needInitCallBack = true;
        pageTag.InitData(list, null, null, OnTypeClick, null, new Vector2(0, -105),0,false, "Ui/Common_New/Common_New_RGB");

        Title = transform.Find("Background/Txt_Title").GetComponent<Text>();
        Title.text = Lang.Get("Map_Favorites_Title");
    }

	private void Close()
	{
		ShowWindowManager.Instance.CloseUI(Def.eWindowType.FavoriteWindow);
	}

    void OnTypeClick(int index, GameObject nowTag, GameObject oldTag)
    {
       
        nowTagType = index;

        // For index 0, dataList is the model's own list object, not a copy.
        if(index == 0)
        {
            dataList = FavoriteWindowModel.Inst.FavoriteDataList;
        }
        else
        {
            // FindAll returns a new list holding the same entry objects. The tab index is compared
            // with the numeric value of fType, so tab 2 shows entries whose type value is 2, and
            // null entries are dropped.
            dataList = FavoriteWindowModel.Inst.FavoriteDataList.FindAll(data => data != null ? (int)data.fType == index : false);
        }

        RefreshView();
    }

    public void RefreshView(int index = 0)
    {
        // Passes the row count, the row binder, the row prefab path and a start index. The delete
        // path passes the current scroll index here so the view keeps its position.
        scrollList.StartUpdataDragInfo(dataList.Count, RefreshItem, "TSUprefabs/MapView/FavoriteItem",index);
    }

    public void RefreshItem(Transform trans, int index)
    {
        // _data is captured by every handler below, so each button acts on the entry bound to this
        // row at bind time.
        FavoriteMapPosData _data = dataList[index];


        AorInputField nameInput = trans.Find("InputField").GetComponent<AorInputField>();
        nameInput.text = _data.name;

        Text posTxt = trans.Find("PosBtn/Text").GetComponent<Text>();
        posTxt.text = Lang.Get("Common_PositionShow", _data.u, _data.v);
        posTxt.color = new Color32(0, 128, 0, 255);


        Text descText = nameInput.transform.Find("Txt_Name/Btn3/Txt_Desc").GetComponent<Text>();
        // The level label is filled only when posLv is above zero. For a level of 0 or less it is
        // emptied, so a reused row shows no stale level.
        descText.text = _data.posLv > 0 ? Lang.Get("HeroView_Level", _data.posLv) : "";

        trans.Find("rowIcon").GetComponent<AorRawImage>().LoadImage(_data.IconPath());

        AorButton btn = trans.Find("PosBtn").GetComponent<AorButton>();
        // Rows are recycled, so old listeners are cleared before new ones are added. Otherwise a
        // reused row would also fire the handlers of an entry it showed earlier.
        btn.onClick.RemoveAllListeners();
        btn.onClick.AddListener(() =>
        {
            FunctionGuide.Instance.GuideMapView_Pos(_data.u, _data.v, null, MapJumpType.JustShowSelect);
        });

        btn = trans.Find("CollectBtn").GetComponent<AorButton>();
        btn.onClick.RemoveAllListeners();
        btn.onClick.AddListener(() =>
        {
            CommonModel.Inst.ShareMsgToChat(ShareType.Localization, _data.u, _data.v);
        });


        btn = trans.Find("root/Btn2").GetComponent<AorButton>();
        btn.onClick.RemoveAllListeners();
        btn.onClick.AddListener(() =>
        {
            // The server identifies the entry by its packed position as a string. The local lists
            // change and the view redraws only inside the reply callback.
            GameNetBase.getNet<MapNet>().DelFavoriteInfo(_data.GetPosInt.ToString(), (object msg)=> {

                dataList.Remove(_data);
                // When tab 0 is active, dataList and the model list are the same object, so this
                // second Remove has nothing left to remove unless the entry appears twice.
                FavoriteWindowModel.Inst.FavoriteDataList.Remove(_data);
                RefreshView(scrollList.NowIndex);
            });
        });


        btn = nameInput.transform.Find("Txt_Name/Btn3").GetComponent<AorButton>();
        btn.onClick.RemoveAllListeners();
        btn.onClick.AddListener(() =>
        {
            // The name field is made editable only by this button. Every onEndEdit path except the
            // deny-word one sets it back to non-interactable.
            nameInput.interactable = true;
            nameInput.Select();
        });

        nameInput.onEndEdit.RemoveAllListeners();
        nameInput.onEndEdit.AddListener((string str)=> {

            // An unchanged name just locks the field. An empty name restores the old one. A name
            // with deny words is masked, a popup is shown, and the field stays editable. Any other
            // name is sent to the server.
            if (str.Equals(_data.name))
            {
                nameInput.interactable = false;
                return;
            }
            if(string.IsNullOrEmpty(str))
            {
                //不修改，，，，
                nameInput.text = _data.name;
                nameInput.interactable = false;
                return;
            }

            if (DenyWordModel.Instance.HasDenyWordIgnoreSpecialCharacter(str))
            {
                var replaceInfo = DenyWordModel.Instance.ReplaceWordIgnoreSpecialCharacterAndGetMaskWord(nameInput.text);
                nameInput.text = replaceInfo.Key;
                PopViewManager.Instance.ShowPopView(Lang.Get("Tips_HasDenyWord_SpecWord", replaceInfo.Value));
                return;
            }

            GameNetBase.getNet<MapNet>().ReSetFavoriteName(_data.GetPosInt.ToString(), str, (object obj)=> {
                nameInput.text = str;
                // The entry objects are shared with the model list, so renaming this entry also
                // updates the model's copy.
                dataList[index].name = str;
                nameInput.interactable = false;
            });
        });
    }

    /// <summary>
    /// Enum.GetValues yields the values sorted by number, so labels follow numeric order. Other is
    /// skipped, and the result is a fresh list on each read.
    /// </summary>
    public List<string> GetTypeNameList
    {
        get
        {
            List<string> list = new List<string>();
            Array type = Enum.GetValues(typeof(FavoriteType));
            for (int i = 0; i < type.Length; i++)
            {
                FavoriteType posType = (FavoriteType)type.GetValue(i);
                if (posType == FavoriteType.Other) continue;
                list.Add(GetTypeName(posType));
            }
            return list;
        }
    }

    /// <summary>
    /// Any type without a case here returns an empty string.
    /// </summary>
    public static string GetTypeName(FavoriteType type)
    {
        string result = "";
        switch (type)
        {
            case FavoriteType.Resourse:
                result = Lang.Get("BagScreenName_1");
                break;
            case FavoriteType.Friend:
                result = Lang.Get("FavoriteWindowController_1");
                break;
            case FavoriteType.Hostility:
                result = Lang.Get("FavoriteWindowController_2");
                break;
            case FavoriteType.Other:
                result = Lang.Get("BagScreenName_4");
                break;
        }

        return result;
    }
}
