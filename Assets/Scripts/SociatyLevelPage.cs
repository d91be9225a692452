/*
 * Page listing the levels of one chapter, with buttons to step to the previous or next chapter.
 * OnAwake caches and blanks the texts. Initialization wires the buttons and requests level info
 * from the server, and once it arrives Init renders the model's current chapter. Init clears the
 * level root and loads one pooled item prefab per level asynchronously, placing each at its config
 * coordinates.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using YoukiaUnity.GUI.AorUI.Core;
using YoukiaUnity.GUI;
using YoukiaCore;

class SociatyLevelPage : GuiTreeController
{
    private AorButton btnClose;
    private AorButton helpBtn;

    private AorButton m_lastChapterBtn;
    private AorButton m_nextChapterBtn;

    private Text m_name;
    private Text m_desc;
    private Text m_fightTip;
    private Text m_resetTip;
    Transform m_Transform;
    private SociatyChapterConfig m_showConfig;
    private Transform m_levelRoot;

    public override void OnAwake()
    {
        base.OnAwake();
        m_Transform = transform;
        m_name = m_Transform.Find("Background/Txt_Title").GetComponent<Text>();
        m_desc = m_Transform.Find("TopLeft/desc").GetComponent<Text>();
        m_fightTip = m_Transform.Find("DownRight/fightTip").GetComponent<Text>();
        m_resetTip = m_Transform.Find("DownRight/resetTip").GetComponent<Text>();
        m_name.text = string.Empty;
        m_desc.text = string.Empty;
        m_fightTip.text = string.Empty;
        m_resetTip.text = string.Empty;


        helpBtn = m_Transform.Find("TopRight/helpBtn").GetComponent<AorButton>();
        btnClose = m_Transform.Find("closeBtn").GetComponent<AorButton>();

        btnClose.onClick.AddListener(() =>
            {
                ShowWindowManager.Instance.CloseUI(Def.eWindowType.SociatyLevelPage, null);


            });

        m_levelRoot = m_Transform.Find("Center/levelRoot");

        m_lastChapterBtn = m_Transform.Find("Left/Btn").GetComponent<AorButton>();
        m_nextChapterBtn = m_Transform.Find("Right/Btn").GetComponent<AorButton>();

    }

    protected override void Initialization()
    {
        base.Initialization();

        GameUtils.JustAddOneButtonEvent(helpBtn, () =>
            {
                // The help text always comes from the description config with id 1.
                SociatyLevelDescConfig config = ConfigManager.Instance.GetConfigFromDic<SociatyLevelDescConfig>(1, null);
                ShowWindowManager.Instance.OpenUI(Def.eWindowType.ShowDescriptionWindow, new object[1] { config.desc });
            });

        m_lastChapterBtn.onClick.AddListener(() =>
        {
            // The previous id never drops below 1; on chapter 1 it becomes 0, is raised to 1, and
            // Init redraws the same chapter.
            long _lastId = m_showConfig.id - 1;
            _lastId = _lastId <= 0 ? 1 : _lastId;
            SociatyChapterConfig _lastConfig = ConfigManager.Instance.GetConfigFromDic<SociatyChapterConfig>(_lastId, null);
            if(_lastConfig != null)
            {
                Init(_lastConfig);
            }
        });

        m_nextChapterBtn.onClick.AddListener(() =>
        {
            // There is no upper limit here; the null check leaves the page unchanged when no
            // config exists for the next id.
            long _lastId = m_showConfig.id + 1;
            SociatyChapterConfig _lastConfig = ConfigManager.Instance.GetConfigFromDic<SociatyChapterConfig>(_lastId, null);
            if(_lastConfig != null)
            {
                Init(_lastConfig);
            }
        });

        GameNetBase.getNet<SociatySystemNet>().GetDuplicateInfo(()=>
            {     
                 Init(SociatyLevelModel.Instance.CurrentSociatyChapterConfig);
            });

    }

    private void Init(SociatyChapterConfig config)
    {
        m_showConfig = config;
        m_name.text = config.name;
        m_desc.text = config.desc;
        // Shown as remaining over maximum, e.g. "2/5".
        m_fightTip.text = Lang.get("SociatyLevelPage_1") + SociatyLevelModel.Instance.RemainFightCount + "/" + SociatyLevelModel.Instance.MaxFightCount;
        m_resetTip.text = Lang.get("SociatyLevelPage_2");
        // Old items are removed first so a chapter switch does not leave the previous chapter's
        // levels behind.
        GameUtils.ClearChildren(m_levelRoot);
        List<SociatyLevelData> _list = SociatyLevelModel.Instance.OnGetLevelesByChapter(config);
        for (int i = 0; i < _list.Count; i++)
        {
            // A C# for loop shares one i across iterations, so each async callback needs its own
            // copy to read the right level.
            int _index = i;
            AorUIAssetLoader.LoadPrefabFromPool("TSUprefabs/SociatySystemView/SociatyLevel/SociatyLevelItem", (GameObject _go) =>
                {
                    // The page can be destroyed before the prefab finishes loading; Unity's ==
                    // then reports it as null, and the loaded object is destroyed instead of
                    // parented.
                    if (this == null)
                    {
                        Object.Destroy(_go);
                        return;
                    }
                    // The parent is set keeping world position, then scale and local position are
                    // overwritten explicitly from the level config.
                    _go.transform.SetParent(m_levelRoot, true);
                    _go.transform.localScale = Vector3.one;
                    (_go.transform as RectTransform).localPosition = new Vector3(_list[_index].config.positionX, _list[_index].config.positionY, 0);
                    SociatyLevelItem sociatyLevelItem = _go.GetComponent<SociatyLevelItem>();
                    sociatyLevelItem.OnInitData(_list[_index]);
                });
        }

    }



}
