/*
 * Fills a hero summon card from a RoleConfig: stage name, a star count taken from originalStage
 * modulo 5, the large portrait and the soldier-type sprite. It hides the side badge.
 */
using UnityEngine;
using UnityEngine.UI;
using YoukiaUnity.GUI;
using YoukiaUnity.App;
using YoukiaCore;

public class HeroCallCard : MonoSwitch
{
    protected override void Initialization()
    {
        base.Initialization();
    }

    public void InitView(RoleConfig roleConfig)
    {
        AorRawImage _icon = this.transform.Find("Root/Card/Image").GetComponent<AorRawImage>();
        AorImage _country = this.transform.Find("Root/Info/Side/Spr_Side").GetComponent<AorImage>();
        Text _roleName = this.transform.Find("Root/Info/Lbl_Name").GetComponent<Text>();
        Transform _transStar = this.transform.Find("Root/Info/Rank/Star");
        // All stars are hidden first so that only the count calculated below stays lit.
        for (int i = 0; i < _transStar.childCount; i++)
        {
            _transStar.GetChild(i).gameObject.SetActive(false);
        }
        Text _stage = this.transform.Find("Root/Info/Rank/Lbl_Rank").GetComponent<Text>();
        _stage.text = ConfigManager.Instance.GetConfigFromDic<RoleStageConfig>(roleConfig.originalStage).name;
        // The remainder picks how many of the first stars to light: originalStage 7 lights 2, and
        // a multiple of 5 lights none.
        int _CurStarIndex = roleConfig.originalStage % 5;
        for (int i = 0; i < _CurStarIndex; i++)
        {
            _transStar.GetChild(i).gameObject.SetActive(true);
        }
        var _Soldier_type = this.transform.Find("Root/Info/Spr_Mili").GetComponent<AorImage>();

        _icon.LoadImage(roleConfig.icon + "_Large");
        _icon.transform.parent.gameObject.SetActive(true);
        _roleName.text = roleConfig.name;
        _Soldier_type.LoadImage("Ui/Common_New/Common_New_RGB", GameUtils.GetSoldierTypeSpriteName(roleConfig.commanderType));
        this.transform.Find("Root/Info/Side").gameObject.SetActive(false);
    }
}
