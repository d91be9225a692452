/*
 * Fills two scroll lists with first-occupation awards for one city level: army awards on the left
 * and wall awards on the right. SetPanel clamps the level, sets the title, and fetches both lists
 * from CityFirstOccupyModel. Each list is passed to its MyScrollList as a count plus a row
 * callback. The callbacks read the cached lists when rows are drawn, so a later SetPanel changes
 * what they show. OnAwake must have run before SetPanel.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using YoukiaUnity.GUI;
using UnityEngine.UI;
using System.Linq;
using YoukiaUnity.App;

public class OccupyAwardInfoPanel : YoukiaUnity.App.MonoSwitch
{
    //标题
    Text titleText;
    //左右奖励滚动列表
    MyScrollList leftScrollList;
    MyScrollList rightScrollList;
    //缓存
    List<KeyValuePair<string, List<AwardData>>> awardsForArmy;
    List<KeyValuePair<string, List<AwardData>>> awardsForWall;
    //正在显示第几级
    int nowShowLv = 1;
    /// <summary>
    /// The level is kept between 1 and MaxCityLv. With a MaxCityLv of 10, for example, 0 becomes 1
    /// and 12 becomes 10.
    /// </summary>
    int NowShowLv
    {
        get { return nowShowLv; }
        set
        {
            nowShowLv = Mathf.Clamp(value, 1, CityFirstOccupyModel.Inst.MaxCityLv);
        }
    }
    public override void OnAwake()
    {
        base.OnAwake();

        titleText = this.transform.Find("Title/Text").GetComponent<Text>();
        leftScrollList = transform.Find("LeftPanel/ScrollList").GetComponent<MyScrollList>();
        rightScrollList = transform.Find("RightPanel/ScrollList").GetComponent<MyScrollList>();
    }

    protected override void Initialization()
    {
        base.Initialization();
    }
    //刷新界面
    public void SetPanel(int Lv)
    {
        NowShowLv = Lv;
        titleText.text = Lang.get("FirstOccupy_View_Title2", NowShowLv);
        awardsForArmy = CityFirstOccupyModel.Inst.GetAwardList(CityFirstOccupyModel.InfoType.army, NowShowLv);
        // Each row receives its index and shows the award entry at that index in awardsForArmy.
        leftScrollList.StartUpdataDragInfo(awardsForArmy.Count
            , (trans, index) =>
            {
                trans.GetComponent<OccupyAwardItem>().ShowItem(awardsForArmy[index]);
            });
        awardsForWall = CityFirstOccupyModel.Inst.GetAwardList(CityFirstOccupyModel.InfoType.wall, NowShowLv);
        rightScrollList.StartUpdataDragInfo(awardsForWall.Count
            , (trans, index) =>
            {
                trans.GetComponent<OccupyAwardItem>().ShowItem(awardsForWall[index]);
            });
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
    }
}
