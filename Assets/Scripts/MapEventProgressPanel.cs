/*
 * Shows two progress bars for a Yuanshao station tile: the defending army count against a
 * level-based cap, and building value against the level's max HP. SetPanel hides the panel for
 * null or any other tile type. Otherwise it caches the station data and the cap, then fills both
 * bars once through TimeCountDown. Both the hide path and OnDestroy remove TimeCountDown from
 * TimerManager.
 */
using UnityEngine.UI;
using YoukiaCore;
using YoukiaUnity.App;

public class MapEventProgressPanel : MonoSwitch
{
    Slider ArmySlider;
    Text ArmysliderText;
    Slider BuildingValueSlider;
    Text BuildingValueSliderText;
    /// <summary>
    /// Army cap read from the station's level attribute in SetPanel; it is also the army slider's
    /// maxValue.
    /// </summary>
    int _MaxNum;
    MapTileYuanshaoStationData m_data;
    public override void OnAwake()
    {
        base.OnAwake();
        ArmySlider = transform.Find("ArmyProgress").GetComponent<Slider>();
        ArmysliderText = transform.Find("ArmyProgress/ProgressValue").GetComponent<Text>();
        BuildingValueSlider = transform.Find("BuildingValueProgress").GetComponent<Slider>();
        BuildingValueSliderText = transform.Find("BuildingValueProgress/ProgressValue").GetComponent<Text>();
    }
    protected override void OnDestroy()
    {
        TimerManager.RemoveTimer(TimeCountDown);
    }
    public void SetPanel(MapTileData _data)
    {
        if (_data == null || !(_data is MapTileYuanshaoStationData))
        {
            gameObject.SetActive(false);
            TimerManager.RemoveTimer(TimeCountDown);
            return;
        }
        m_data = _data as MapTileYuanshaoStationData;
        // Read only here, so a later level change is not shown until SetPanel runs again.
        _MaxNum = m_data.GetAttrValue(m_data.Lv, MapBuildingAttributeType.Yusnshao_MaxNum);
        gameObject.SetActive(true);
        TimeCountDown();  
    }
    void TimeCountDown()
    {
        // Unity's overloaded == also makes this true once the slider has been destroyed, so a late
        // call does nothing.
        if (ArmySlider == null)
            return;
        ArmySlider.maxValue = _MaxNum;
        ArmySlider.value = m_data.DenfensArmyNumber;
        // Example: 30 defenders with a cap of 100 give the label, two spaces, then "30/100".
        ArmysliderText.text = Lang.get("YuanShaoStationUI_Army") + "  " + string.Format("{0}/{1}", m_data.DenfensArmyNumber, _MaxNum);
        BuildingValueSlider.maxValue = m_data.GetMaxHp(m_data.Lv);
        BuildingValueSlider.value = m_data.BuildingValue;
        // GetMaxHp is evaluated twice, once for the slider max and once for the text, both from
        // the same level.
        BuildingValueSliderText.text = Lang.get("YuanShaoStationUI_BuildValue") + string.Format("{0}/{1}", m_data.BuildingValue, m_data.GetMaxHp(m_data.Lv));
    }
}
