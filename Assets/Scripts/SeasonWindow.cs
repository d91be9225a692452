/*
 * Shows the four seasons from config, highlights the current one, and keeps a title line with the
 * current season name and countdown. Initialization builds one SpecSeasonItem per Season_N child,
 * registers a one-second timer and a Season_Update listener, then draws once. UpdateView refreshes
 * every item and the season name, and UpdateTime rewrites only the title text. Clicking the mask
 * closes the window.
 */
using System.Collections.Generic;

using UMM;

using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

using YoukiaCore;
using YoukiaUnity.GUI;
using YoukiaUnity.GUI.AorUI.layout;

public class SeasonWindow : GuiTreeController
{
    Text m_txtValue;

    SeasonModel m_kModel;
    List<SpecSeasonItem> m_kSeasonList = new List<SpecSeasonItem>();
    AorWindowBase m_kWindowBase;

    /// <summary>
    /// Each SpecSeasonItem reads this color through its parent reference to tint the current
    /// season's texts.
    /// </summary>
    Color32 m_nSelectedColor = new Color32(127, 176, 94, 0);
    string m_strSeasonName;
    
    protected override void Initialization()
    {
        base.Initialization();

        m_kWindowBase = gameObject.GetComponent<AorWindowBase>();

        m_txtValue = GameUtils.GetChild<Text>(gameObject, "Info/Txt_Value");

        SeasonConfig[] config = ConfigManager.Instance.GetConfigDic<SeasonConfig>();
        // Exactly four items are built from the first four config entries, matched to the children
        // Season_1 through Season_4, so the config needs at least four entries.
        for (int i = 0; i < 4; i++)
        {
            GameObject obj = GameUtils.GetChild(gameObject, "Info/Season_" + (i + 1));
            SpecSeasonItem item = new SpecSeasonItem(obj, this, config[i]);
            m_kSeasonList.Add(item);
        }

        m_kModel = SeasonModel.Instance;

        // UpdateTime reads m_strSeasonName, which is set by UpdateView.
        TimerManager.AddTimer(1.0f, UpdateTime);
        Main.Inst.GlobalEvent.AddEvent(eName.Season_Update, OnReceiveSeasonUpdate);

        AorButton mask = GameUtils.GetChild<AorButton>(gameObject, "Mask");
        mask.onClick.AddListener(CloseView);

        UpdateView();
    }

    void OnReceiveSeasonUpdate(params object[] args)
    {
        UpdateView();
    }

    void UpdateView()
    {
        // The current season's config provides the name that UpdateTime puts into the title.
        SeasonConfig cfg = m_kModel.GetConfig(m_kModel.CurSeasonId);
        m_strSeasonName = cfg.name;

        for (int i = 0; i < m_kSeasonList.Count; i++)
        {
            m_kSeasonList[i].UpdateData(m_kModel.CurSeasonId);
        }
         
        UpdateTime();
    }

    void UpdateTime()
    {
        m_txtValue.text = Lang.get("Season_Title", m_strSeasonName, m_kModel.GetColdTime());
    }

    void CloseView()
    {        
        ShowWindowManager.Instance.CloseUI(Def.eWindowType.SeasonWindow);
    }
    protected override void OnDestroy()
    {
        base.OnDestroy();
        // The timer and event removal undo the registrations made in Initialization.
        TimerManager.RemoveTimer(UpdateTime);
        Main.Inst.GlobalEvent.RemoveEvent(eName.Season_Update, OnReceiveSeasonUpdate);
    }

    class SpecSeasonItem
    {
        SeasonWindow m_parent;

        AorImage m_imgIcon;
        Text m_txtName;
        Text m_txtDesc;
        SeasonConfig m_nConfig;       

        public SpecSeasonItem(GameObject obj, SeasonWindow parent, SeasonConfig config)
        {
            m_parent = parent;
            m_nConfig = config;
            m_imgIcon = GameUtils.GetChild<AorImage>(obj, "Icon");
            m_txtName = GameUtils.GetChild<Text>(obj, "Txt_Name");
            m_txtDesc = GameUtils.GetChild<Text>(obj, "Txt_Desc");
        }

        public void UpdateData(long curSeasonId)
        {
            // An item counts as selected when its config id equals the current season id. Its icon
            // is reloaded on every update whether or not it is selected.
            bool isSelected = m_nConfig.id == curSeasonId;
            
            m_imgIcon.LoadImage("Ui/MapView/MapView_RGB", m_nConfig.icon);
            if (isSelected)
            {                
                m_txtName.text = ColorTools.HandlerTextAddColor(m_parent.m_nSelectedColor, m_nConfig.name);
                m_txtDesc.text = ColorTools.HandlerTextAddColor(m_parent.m_nSelectedColor, m_nConfig.desc);
            }
            else
            {
                m_txtName.text = m_nConfig.name;
                m_txtDesc.text = m_nConfig.desc;
            }
        }
    }

}
