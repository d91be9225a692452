/*
 * Draws one row of a national territory list from a NationalTerritoryTownData. The row shows the
 * town name with its minimum level, power, coin output bonus, a clickable coordinate link and a
 * state icon. Clicking the link forwards it to the chat model's special-function handler.
 */
using System.Collections.Generic;
using UnityEngine.UI;

public class MiniMapCountryTerritoryItem : YoukiaUnity.GUI.AorUI.Components.Assets.ListItem {
    private Text Writing1;
    private Text Writing2;
    private Text Writing3;
    private AorTextIncSprites Writing4;
    private AorImage HintIcon;

    public override void OnAwake() {
        base.OnAwake();
        Writing1 = transform.Find("Writing1").GetComponent<Text>();
        Writing2 = transform.Find("Writing2").GetComponent<Text>();
        Writing3 = transform.Find("Writing3").GetComponent<Text>();
        Writing4 = transform.Find("Writing4").GetComponent<AorTextIncSprites>();
        HintIcon = transform.Find("HintIcon").GetComponent<AorImage>();
    }

    protected override void drawListItem() {
        NationalTerritoryTownData townData = _data as NationalTerritoryTownData;
        Writing1.text = townData.ThisMapAreaTownConfig.name + Lang.@get("Common_Level_3", townData.ThisMapAreaTownConfig.minlevel);
        Writing2.text = townData.ThisMapAreaTownConfig.Power.ToString();
        AddAttrModel addAttrModel = AddAttrModel.Instance;
        List<long> townSids = new List<long>();
        townSids.Add(townData.ThisMapAreaTownConfig.id);
        // The town's coin-output bonus fraction is multiplied by 100 for display, so 0.15 becomes
        // 15.
        double coinPercent = GameUtils.DoubleMul(addAttrModel.GetTargetAddAttrDataByTownSids(townSids, AddAttrType.Coin_Output).m_nPercent, 100d);
        Writing3.text = Lang.@get("Country_AttDesc", coinPercent);
        Writing4.text = GameUtils.ToCoordText(GameUtils.GetXYShowString(townData.ThisMapAreaTownConfig.UVCoord));
        Writing4.onHrefClick.AddListener(OnJumpClick);
        // The icon is visible only while the town is in the Defencing state. Its sprite name is
        // "MapView_" followed by the state name.
        HintIcon.gameObject.SetActive(townData.ThisTownState == TownState.Defencing);
        HintIcon.LoadImage("Ui/MapView/MapView_RGB", "MapView_" + townData.ThisTownState.ToString(), null, "");
    }

    private void OnJumpClick(string link) {
        ChatModel.Instance.OnClickSpecFuntion(link);
    }

    protected override void OnDestroy() {
        base.OnDestroy();
    }
}
