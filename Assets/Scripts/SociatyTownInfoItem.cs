/*
 * Shows one territory row: a city icon, name, level and map position, plus an action button. The
 * owning list calls OnAwake once to cache child references, then calls RefreshItem every time the
 * row is bound to a city or to nothing.
 */
using UnityEngine;
using UnityEngine.UI;
using YoukiaUnity.App;

/// <summary>
/// 领地信息Item
/// </summary>
public class SociatyTownInfoItem : MonoSwitch
{
    private AorImage cityIcon;
    private Text nameText;
    private Text lvText;
    private Text posText;
    private AorButton posbtn;
    private AorButton btn;
    private Text btnText;

    /// <summary>
    /// Finds the children by fixed names under this transform. The position button sits on the same
    /// object as the "Pos" text, and the button label is the "Name" child of "Btn", so the prefab
    /// must keep this hierarchy.
    /// </summary>
    public override void OnAwake()
    {
        cityIcon = transform.Find("CityIcon").GetComponent<AorImage>();

        nameText = transform.Find("Name").GetComponent<Text>();
        lvText = transform.Find("Lv").GetComponent<Text>();

        posText = transform.Find("Pos").GetComponent<Text>();

        posbtn = posText.GetComponent<AorButton>();
        btn = transform.Find("Btn").GetComponent<AorButton>();
        btnText = btn.transform.Find("Name").GetComponent<Text>();
    }

    public void RefreshItem(SociatyCityData _data, string _btnName, YoukiaCore.CallBack _btnClick)
    {
        // Fresh click events drop the listeners from the previous binding; without this, a
        // recycled row would fire every handler it ever received.
        posbtn.onClick = new Button.ButtonClickedEvent();
        btn.onClick = new Button.ButtonClickedEvent();
        // A null city leaves an empty row: both buttons are hidden and the icon and all texts are
        // cleared.
        posbtn.gameObject.SetActive(_data != null);
        btn.gameObject.SetActive(_data != null);

        if (_data == null)
        {
            cityIcon.LoadImage(null, null, null, "");
            nameText.text = "";
            lvText.text = "";
            posText.text = "";
        }
        else
        {
            // The sprite name comes from the town model entry keyed by the city's config id, with
            // a second atlas path passed as an alternate.
            cityIcon.LoadImage("Ui/TagIcon/TagIcon2_RGB", MapTownModel.Inst.TownDataS[_data.config.id].IconSpriteName, delegate (AorImage _ret) { }, "Ui/TagIcon/TagIcon4");
            nameText.text = _data.config.name;
            lvText.text = Lang.get("Common_Level_2", _data.Lv);
            posText.text = Lang.get("Common_PositionShow", _data.config.UVCoord[0], _data.config.UVCoord[1]);
            posbtn.onClick.AddListener(delegate
            {
                FunctionGuide.Instance.GuideMapView_Pos(_data.config.UVCoord[0], _data.config.UVCoord[1], null, MapJumpType.JustShowSelect);
            });

            btnText.text = _btnName;
            // The caller's callback may be null, in which case the click does nothing.
            btn.onClick.AddListener(delegate
            {
                if (_btnClick != null)
                {
                    _btnClick();
                }
            });
        }
    }
}
