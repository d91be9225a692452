/*
 * Renders one row of the map city skin list. It caches its child widgets on awake, fills them from
 * a ResSkinData in InitItem, and wires the row button to the click callback passed in by the
 * owning view. Locked skins show grayed with an unlock tag. The in-use tag follows the model's
 * current city skin sid. RefreshItem redraws only the lock and in-use state, as used after an
 * unlock.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using YoukiaUnity.App;

/// <summary>
/// 世界皮肤item
/// </summary>
public class MapCityResSkinItem : MonoSwitch
{
    AorButton btn;
    Transform grayParent;
    Text title;
    GameObject usingTag;
    Transform unlockTag;
    Text unlockTagText;
    GameObject selectBG;
    Text attrText;
    AorRawImage skinUIIcon;
    public ResSkinData showData;


    public override void OnAwake()
    {
        base.OnAwake();
        Transform trans = transform;
        btn = trans.GetComponent<AorButton>();
        grayParent = trans.Find("GrayPanel");
        title = grayParent.Find("Title/Text").GetComponent<Text>();
        usingTag = grayParent.Find("UsingTag").gameObject;
        unlockTag = trans.Find("Tag");
        unlockTagText = unlockTag.Find("Text").GetComponent<Text>();
        selectBG = trans.Find("Select").gameObject;
        attrText = trans.Find("AttrTip").GetComponent<Text>();
        skinUIIcon = grayParent.Find("Icon").GetComponent<AorRawImage>();
    }

    public void RefreshItem()
    {
        if (showData == null)
        {
            return;
        }
        UpdateUsing();
        GrayManager.SetGaryWithAllChildren(grayParent, !showData.IsUnClock());
        //是否解锁
        unlockTag.gameObject.SetActive(!showData.IsUnClock());
    }

    public void InitItem(ResSkinData _data, YoukiaCore.CallBack _click)
    {
        showData = _data;
        // A fresh event discards the previous data's listener before the new callback is hooked.
        btn.onClick = new Button.ButtonClickedEvent();
        btn.onClick.AddListener(delegate ()
        {
            _click.Invoke();
        });

        ////是否解锁属性需要置灰
        GrayManager.SetGaryWithAllChildren(grayParent, !showData.IsUnClock());
        //名称
        title.text = showData.Config.name;
        //是否正在使用
        UpdateUsing();

        // unclock needs at least one element. A nonzero first value loads the icon from the
        // current season's map icon path. Otherwise the icon follows the LordMansion level mapped
        // through TileMapData.
        if(showData.Config.unclock[0] != 0)
        {
            SeasonConfig config = SeasonModel.Instance.GetCurSeasonConfig();
            skinUIIcon.LoadImage(config.mapIconPath + showData.Config.icon);
        }
        else
        {
            int cityLv = BuildingManager.Inst.GetBuildingLv(BuildingSID.LordMansion);
            int id = TileMapData.GetIdForCityLv(cityLv);
            skinUIIcon.LoadImage(TileMapData.GetPalyerCityIcon(id));
        }

        unlockTag.gameObject.SetActive(!showData.IsUnClock());
        //属性
        List<string> attrTips = null;
        if (showData.Config.attrId != 0)
        {
            attrTips = AddAttrModel.Instance.GetAttrDesc(showData.Config.attrId, 0, false);
        }
        // Shows only the first attribute line. The text is empty when attrId is 0 or no
        // description comes back.
        attrText.text = attrTips != null && attrTips.Count > 0 ? attrTips[0] : "";
    }

    public void UpdateUsing()
    {
        // Also resets the unlock tip text, so RefreshItem refreshes both the in-use tag and the
        // tip.
        usingTag.SetActive(ResSkinModel.Inst.mineCitySkinSid == showData.Sid);
        unlockTagText.text = showData.Config.unclockTip;
    }

    /// <summary>
    /// 设置选中状态
    /// </summary>
    public void SetSelect(bool _value)
    {
        selectBG.SetActive(_value);
    }
    
    protected override void OnDestroy()
    {
        base.OnDestroy();
    }
}
