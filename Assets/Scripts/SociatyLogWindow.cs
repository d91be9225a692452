/*
 * Shows guild logs under five tabs, one log type per tab, numbered 1 to 5. Initialization builds
 * the tab labels from language keys, marks every type as not fetched, sets up the scroll list and
 * calls UpdateView for the default type. A tab switch sets the current type and calls UpdateView
 * again. UpdateView either reads logs already held by the model or requests them from the server
 * and fills the list in the reply callback. Closing clears the model's log dictionary.
 */
using System.Collections.Generic;
using UnityEngine;
using YoukiaUnity.App;
using YoukiaUnity.GUI;
using static Def;
using UnityEngine.UI;
using YoukiaUnity.GUI.AorUI.layout;

//公会日志界面
public class SociatyLogWindow :  MonoSwitch
{

    YoukiaUnity.GUI.AorUI.layout.AorWindowBase m_AorWindowBase;//弹出框组件

    /// <summary>
    /// True once a server reply for that log type has arrived. Keys are filled for types 1 to 5 in
    /// Initialization.
    /// </summary>
    private Dictionary<SociatyLogType, bool> m_bHasGetInfo = new Dictionary<SociatyLogType, bool>();

    /// <summary>
    /// Must be one of the keys filled in Initialization, or the dictionary lookup in UpdateView
    /// throws.
    /// </summary>
    private SociatyLogType m_nCurType = SociatyLogType.Annoucement; //记录当前类型

    private List<string> m_logList;// 服务器发过来的日志列表

    public override void OnAwake()
    {
        base.OnAwake();
        if (CommonModel.Inst.IsNeedAdapter)
        {
            CommonModel.Inst.SetFakeCenterPiovot(transform.Find("Window#").GetComponent<RectTransform>());
        }
    }
    protected override void Initialization()
    {
        base.Initialization();

        m_AorWindowBase = transform.GetComponent<YoukiaUnity.GUI.AorUI.layout.AorWindowBase>();

        //初始化tag
        m_kPageTagManager = GameUtils.GetChild<PageTagManager>(gameObject, "Window#/Panel/TopPageTagPref", true);//分页组件

        List<string> listTagName = new List<string>();
       
        // Tab i (0 to 4) is labelled by key SociatyLogType_{i+1} and maps to log type i+1. This is
        // the same offset OnTag applies.
        for(int i = 0; i < 5; i++)
        {
            string key = string.Format("SociatyLogType_{0}", i +1);
            listTagName.Add(Lang.get(key));
            m_bHasGetInfo[(SociatyLogType)(i+1)] = false;

        }

        GameObject kTag1 = GameUtils.GetChild(gameObject, "Window#/Panel/TopPageTagPref/Pref", true);

        m_kPageTagManager.InitData(listTagName, OnTag, kTag1, new Vector2(135, 0), 0, false, "Ui/TagIcon/TagIcon2_RGB");

        //初始化View
        _MyScrollList = transform.Find("Window#/Panel/ScrollList").GetComponent<MyScrollList>();
        m_rectGrid = transform.Find("Window#/Panel/ScrollList/Panel").GetComponent<RectTransform>();

        AorButton closeBtn = transform.Find("Window#/closeBtn").GetComponent<AorButton>();
        closeBtn.onClick.AddListener(OnClickCloseBtn);

        UpdateView();
    }

    private PageTagManager m_kPageTagManager;

    //切换tag
    private void OnTag(int index, GameObject obj, GameObject newObj)
    {
        // Tab index 0 becomes type 1, matching the mapping used to build the tabs.
        m_nCurType = (SociatyLogType)(index + 1);
        UpdateView();
    }

    private MyScrollList _MyScrollList;
    private RectTransform m_rectGrid;

    private void UpdateView()
    {
        if (m_bHasGetInfo[m_nCurType])//已经获取了该类型的数据
        {
            m_logList = SociatySystemModel.Inst.MySociatyData.GetSociatyLogByType(m_nCurType);
            _MyScrollList.StartUpdataDragInfo(m_logList.Count, RefreshItem, "TSUprefabs/SociatySystemView/Item/SociatyLogItem");
        }
        else
        {
            GameNetBase.getNet<SociatySystemNet>().SociatyLog(m_nCurType, ()=>
            {
                // The flag is set only after the reply. Later visits to this tab then read the
                // model and skip the network.
                m_bHasGetInfo[m_nCurType] = true;

                m_logList = SociatySystemModel.Inst.MySociatyData.GetSociatyLogByType(m_nCurType);

                _MyScrollList.StartUpdataDragInfo(m_logList.Count, RefreshItem, "TSUprefabs/SociatySystemView/Item/SociatyLogItem");

            });
        }
    }
    //刷新item
    private void RefreshItem(Transform t, int index)
    {
        SociatyLogItem log = t.GetComponent<SociatyLogItem>();
        // The index comes from the scroll list, which was given m_logList.Count as its item count.
        log.InitView(m_logList[index]);

    }

    //关闭按钮
    public void OnClickCloseBtn()
    {
        ShowWindowManager.Instance.CloseUI(Def.eWindowType.SociatyLogWindow);

        // A new window starts with every fetch flag false, so it asks the server again rather than
        // reusing the cleared logs.
        SociatySystemModel.Inst.MySociatyData.LogInfoDic.Clear();
    }

}
