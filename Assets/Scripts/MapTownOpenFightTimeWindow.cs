/*
 * Window listing city levels from MapTownOpenFightTimeConfig, each with progress until fighting
 * opens for it. The opening moment is the server combine time plus that config's time offset.
 * Initialization instantiates one row per config under the grid and starts a one-second refresh
 * timer. OnDestroy removes the timer.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using YoukiaUnity.GUI;
using YoukiaUnity.App;


public class MapTownOpenFightTimeWindow : GuiTreeController
{
    GameObject m_objItem;
    GameObject m_objGrid;
    AorButton m_btnClose;

    List<MapTownItem> m_kAllCityItem;

    protected override void Initialization()
    {
        base.Initialization();

        var gameObj = base.gameObject;

        m_objItem = GameUtils.GetChild(gameObj, "Item");
        m_objGrid = GameUtils.GetChild(gameObj, "ScrollRect/Grid");

        m_btnClose = GameUtils.GetChild<AorButton>(gameObj, "CloseBtn");
        m_btnClose.onClick.AddListener(OnBtnCloseClick);

        // The first tick comes after RefreshView below has built the rows and refreshed them once.
        YoukiaCore.TimerManager.AddTimer(1.0f, OnItemRefreshTimer);

        RefreshView();
    }

    public void RefreshView()
    {
        m_kAllCityItem = new List<MapTownItem>();
        foreach (var kv in YoukiaCore.ConfigManager.Instance.GetConfigDic<MapTownOpenFightTimeConfig>())
        {
            var mConfig = kv;
            GameObject item = GameUtils.addChild(m_objItem, m_objGrid.transform);
            m_kAllCityItem.Add(new MapTownItem(item, mConfig));
        }

        OnItemRefreshTimer();
    }

	void OnItemRefreshTimer()
	{
        int now = YoukiaCore.TimeKit.GetSecondTime();

        for (int i = 0; i < m_kAllCityItem.Count; ++i)
            m_kAllCityItem[i].Refresh();
	}

    void OnBtnCloseClick()
    {
        ShowWindowManager.Instance.CloseUI(Def.eWindowType.MapTownOpenFightTimeWindow);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        YoukiaCore.TimerManager.RemoveTimer(OnItemRefreshTimer);
    }

    class MapTownItem
    {
        GameObject m_objItem;
        public Slider m_slider;
        public Text m_txtSlider;
        Text m_txtTitle;

        public MapTownOpenFightTimeConfig m_nConfigData;
        /// <summary>
        /// The title is set once here; Refresh only updates progress and text.
        /// </summary>
        public MapTownItem(GameObject obj, MapTownOpenFightTimeConfig _Config)
        {
            m_nConfigData = _Config;
            m_objItem = obj;
            m_slider = GameUtils.GetChild<Slider>(m_objItem, "Progress");
            m_txtSlider = GameUtils.GetChild<Text>(m_objItem, "Desc");
            m_txtTitle = GameUtils.GetChild<Text>(m_objItem, "Title");
            // Levels below 10 are padded with a trailing space.
            m_txtTitle.text = Lang.get("QunXiongZhuLu_City", (m_nConfigData.cityLv >= 10 ? m_nConfigData.cityLv.ToString() : m_nConfigData.cityLv + " "));
        }

        public void Refresh()
        {
            // Once the opening moment is reached, the row shows the opened text and a full bar.
            if (YoukiaCore.TimeKit.GetNowUnixTime() >= CommonModel.Inst.GetServerCombineTime() + m_nConfigData.time)
            {
                m_txtSlider.text = Lang.get("QunXiongZhuLu_HasOpen");
                m_slider.value = 1;
                return;
            }

            // Seconds since the server combine. With time 86400 and 21600 elapsed, the slider is
            // 0.25 and the 64800 seconds left are formatted for display.
            long HasTime = YoukiaCore.TimeKit.GetNowUnixTime() - CommonModel.Inst.GetServerCombineTime();
            m_slider.value = (float)HasTime / (float)m_nConfigData.time;
            m_txtSlider.text = Lang.get("QunXiongZhuLu_NotOpenTime", GameUtils.GetTimeFormatForChinese(m_nConfigData.time - HasTime,4 ,3));
        }
    }



}
