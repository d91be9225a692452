/*
 * Fills one list row with a town's name, type, area name with coordinates and attribute bonus, and
 * lets its button move the map view to that town.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using YoukiaUnity.GUI;
using YoukiaCore;
using YoukiaUnity.Resource;
using YoukiaUnity.GUI.AorUI.Components.Assets;

public class CountryManorItem : ListItem{
	private GameObject m_objItem;
	private Text m_txtName;
	private Text m_txtType;
	private Text m_txtLocalization;
    private Text m_txtBuff;
    private AorButton m_btnLocalization;
    private MapAreaTownConfig m_nConfig;


    protected override void Awake()
    {
        base.Awake();
        m_objItem = base.gameObject;
        m_txtName = GameUtils.GetChild<Text>(m_objItem, "Name");
        m_txtType = GameUtils.GetChild<Text>(m_objItem, "Type");
        m_txtLocalization = GameUtils.GetChild<Text>(m_objItem, "Localization");
        m_txtBuff = GameUtils.GetChild<Text>(m_objItem, "Buff");
        m_btnLocalization = GameUtils.GetChild<AorButton>(m_objItem, "Btn_Localization");
        m_btnLocalization.onClick.AddListener(OnBtnLocalizationClick);
    }

    protected override void drawListItem()
    {
        // Rows whose data is not a MapAreaTownConfig are hidden.
        m_nConfig = _data as MapAreaTownConfig;
        if (m_nConfig == null)
        {
            m_objItem.SetActive(false);
        }
        else
        {
            m_txtName.text = m_nConfig.name;
            m_txtType.text = MapModel.Inst.GetTownTypeNameByTownType(m_nConfig.type);
            int[] uvCoord = m_nConfig.UVCoord;    //U V坐标
            // Coordinates need at least two entries. For example, U 12 and V 34 give the area name
            // followed by (12,34). With a shorter array the previous text stays.
            if (uvCoord.Length >= 2)
            {
                m_txtLocalization.text = string.Format("{0}({1},{2})", MapModel.Inst.GetAreaNameForUV(uvCoord[0], uvCoord[1]), uvCoord[0], uvCoord[1]);
            }
            m_txtBuff.text = AddAttrModel.Instance.GetAddAttrByTownSid(m_nConfig.id);
        }
    }

    //点击定位按钮
    private void OnBtnLocalizationClick()
    {

        int[] uvCoord = m_nConfig.UVCoord;    //U V坐标
        // Uses the config from the last drawListItem call and passes its U and V to the map guide
        // in select-only mode.
        FunctionGuide.Instance.GuideMapView_Pos(uvCoord[0], uvCoord[1], null, MapJumpType.JustShowSelect);
    }
    protected override void OnDestroy()
    {
        base.OnDestroy();
    }






}
