/*
 * Window listing every MapTownEquipConfig entry with a progress bar toward its equipment level.
 * Progress counts seconds since MapTownModel's MapTownEquipStartTime. Initialization finds the
 * child objects, registers a one-second refresh timer, stores the start time and builds one row
 * per config. OnDestroy removes the timer.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using YoukiaUnity.GUI;

public class MapTownEquipShowWindow : GuiTreeController
{
    Text mDesc;
    GameObject mItem;
    Transform mAllCitys;
    AorButton mCloseBtn;

    List<MapTwonEquipItem> mAllCityItem;

    protected override void Initialization()
    {
        base.Initialization();

        mDesc = transform.Find("Desc").GetComponent<Text>();
        mItem = transform.Find("Item").gameObject;
        mAllCitys = transform.Find("AllCitys");
        mCloseBtn = transform.Find("CloseBtn").GetComponent<AorButton>();
        mCloseBtn.onClick.AddListener(Close);

        // The timer's first tick comes a second later, after the rows below exist. RefreshView
        // also does the first refresh itself.
        YoukiaCore.TimerManager.AddTimer(1.0f, OnItemRefreshTimer);

        startTime = MapTownModel.Inst.MapTownEquipStartTime;
        RefreshView();
    }

    void RefreshView()
    {
        mDesc.text = Lang.get("MapTownEquipShowWindow_Desc");
        mAllCityItem = new List<MapTwonEquipItem>();
        foreach (var kv in YoukiaCore.ConfigManager.Instance.GetConfigDic<MapTownEquipConfig>())
        {
            var mConfig = kv;
            var item = GameUtils.addChild(mItem, mAllCitys);
            // Levels below 10 get a trailing space to pad the title: 5 becomes "5 ", and 12 stays
            // "12".
            item.transform.Find("Title").GetComponent<Text>().text = Lang.get("MapTownEquipShowWindow_ItemTitle", (mConfig.NeedLV >= 10 ? mConfig.NeedLV.ToString() : mConfig.NeedLV + " "));
            mAllCityItem.Add(new MapTwonEquipItem(mConfig, item.transform.Find("Progress").GetComponent<Slider>(), item.transform.Find("Desc").GetComponent<Text>()));
        }

        OnItemRefreshTimer();
    }

    int startTime;

    void OnItemRefreshTimer()
    {
        int now = YoukiaCore.TimeKit.GetSecondTime();

        // Seconds elapsed since the equip start time, passed to every row.
        int needTime = now - startTime;

        for (int i = 0; i < mAllCityItem.Count; ++i)
            mAllCityItem[i].Refresh(needTime);
    }

    void Close()
    {
        ShowWindowManager.Instance.CloseUI(Def.eWindowType.MapTownEquipShowWindow);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        YoukiaCore.TimerManager.RemoveTimer(OnItemRefreshTimer);
    }

    /// <summary>
    /// One row: the config it shows plus the slider and text found in its instance.
    /// </summary>
    class MapTwonEquipItem
    {
        Slider Slider;
        Text SliderText;

        MapTownEquipConfig ConfigData;
        public MapTwonEquipItem(MapTownEquipConfig _Config, Slider _Slider, Text _SliderText)
        {
            ConfigData = _Config;
            Slider = _Slider;
            SliderText = _SliderText;
        }

        public void Refresh(int _HasSpendTimeFromServerOpen)
        {
            // ConfigData.id is used as the total seconds needed. With id 3600 and 1800 elapsed,
            // the slider is 0.5 and the text shows 1800 seconds left. At or past id, the text
            // switches to the finished message.
            Slider.value = (float)_HasSpendTimeFromServerOpen / (float)ConfigData.id;
            SliderText.text = (_HasSpendTimeFromServerOpen < ConfigData.id) ? Lang.get("MapTownEquipShowWindow_ItemInMake", ConfigData.EquipReachLV, GameUtils.ConvertSecondSTo_h_m_s(ConfigData.id - _HasSpendTimeFromServerOpen)) : Lang.get("MapTownEquipShowWindow_ItemHasFinish", ConfigData.EquipReachLV);
        }
    }
}
