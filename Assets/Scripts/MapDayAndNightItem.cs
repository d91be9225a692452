/*
 * Fills one day-or-night info card for a given MapTimeState: the icon, the name tinted with that
 * state's colour, and the description, all from DayAndNightModel.
 */
using YoukiaCore;
using YoukiaGame.Def;
using YoukiaUnity.App;
using UnityEngine.UI;
using UnityEngine;

public class MapDayAndNightItem : MonoSwitch
{
    AorImage icon;
    Text infoText1;
    Text infoText2;


    public override void OnAwake()
    {
        base.OnAwake();
        icon = transform.Find("Icon").GetComponent<AorImage>();
        infoText1 = transform.Find("Bg_Value/Txt_Name").GetComponent<Text>();
        infoText2 = transform.Find("Txt_Desc").GetComponent<Text>();
    }

    public void RefreshItem(MapTimeState _state)
    {
        DayAndNightConfig config = DayAndNightModel.Inst.GetConfig(_state);
        // config.icon needs at least three entries: [0] and [1] are the first two load arguments
        // and [2] the last. The image is resized to its native size once loaded.
        icon.LoadImage(config.icon[0], config.icon[1], image => { image.SetNativeSize(); }, config.icon[2]);
        infoText1.text = config.name;
        infoText1.color = DayAndNightModel.Inst.GetStateColor(_state);
        infoText2.text = config.desc;
    }
}
