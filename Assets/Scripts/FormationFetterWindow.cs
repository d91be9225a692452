/*
 * Shows the roles of one formation that take part in fetter relationships, in a scrolling list on
 * the left. For the selected role it shows an entangle panel and a count of that role's type-0
 * fetter items. Start argument 0 is the formation index, and argument 1 is a list of ids whose
 * list items get a red point; that list is emptied when the window closes. The entangle prefab is
 * loaded through a callback, and only once it arrives is the first role selected, the list built
 * and the count shown. The window also closes on the drop-source close event.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using YoukiaCore;
using YoukiaUnity.App;
using YoukiaUnity.GUI;

using FrameWork;

public class FormationFetterWindow : GuiTreeController
{
    private int m_formationIndex = 1;

    private AorButton m_btnClose;
    private YoukiaUnity.GUI.AorUI.layout.AorWindowBase m_kAorWindow;

    private GameObject m_objEntangleParent;
    private GameObject m_objEntangle;

    MyScrollList mLeftScrollList;
    private Text m_fetterCountText;

    private HeroWindowEntangle m_kEntangle;
    private List<long> m_newFetterHeroSidList;

    private RoleData m_RoleData;

    List<RoleData> roleList;
    private int m_fetterCount;

    protected override void Initialization()
    {
        base.Initialization();
        mLeftScrollList = transform.Find("Window#/ListPanel").GetComponent<MyScrollList>();
        m_fetterCountText = transform.Find("Window#/FetterCount/Writing").GetComponent<Text>();
        m_btnClose = GameUtils.GetChild<AorButton>(transform, "Window#/closeBtn");
        YKApplication.Instance.GlobalEvent.AddEvent(eNameUI.DropSourceView_Close, OnReceieveCloseView);
        WidgetInit();
        
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        YKApplication.Instance.GlobalEvent.RemoveEvent(eNameUI.DropSourceView_Close, OnReceieveCloseView);
    }

    void WidgetInit()
    {
        m_kAorWindow = GetComponent<YoukiaUnity.GUI.AorUI.layout.AorWindowBase>();
        m_formationIndex = (int)m_kAorWindow.StartArgs[0];
        m_newFetterHeroSidList = m_kAorWindow.StartArgs[1] as List<long>;

        FormationData formationData = FormationManager.Instance.FormationDic[m_formationIndex];
        roleList = formationData.GetRoleList();
        // Removes roles without fetter relationships in place; i-- makes the loop re-check the
        // index that now holds the next role.
        for (int i = 0; i < roleList.Count; i++)
        {
            if (!roleList[i].HasFetterRelationship)
            {
                roleList.Remove(roleList[i]);
                i--;
                continue;
            }
        }

        m_btnClose.onClick.AddListener(CloseView);

        // A null result leaves the panel empty. If the window was destroyed during loading, the
        // loaded object is destroyed instead of attached.
        YKApplication.Instance.GetManager<YoukiaUnity.Resource.ResourcesManager>().LoadObject("TSUprefabs/FormationView/FormationFetterWindow_Entangle", new CallBack<object>((obj) =>
        {
            if (obj == null)
            {
                return;
            }



            if (this == null)
            {
                UnityEngine.GameObject.Destroy((obj as FResourceRefKeeper).gameObject);
                return;
            }
            m_objEntangleParent = transform.Find("Window#/Entangle").gameObject;
            FResourceRefKeeper keeper = obj as FResourceRefKeeper;
            keeper.transform.SetParent(m_objEntangleParent.transform, false);
            m_objEntangle = keeper.gameObject;
            m_kEntangle = new HeroWindowEntangle(m_objEntangle, this);

            //参与编缘的武将默认显示第一个
            if (roleList.Count >= 1)
            {
                m_RoleData = roleList[0];
                // The selected role is looked up again in BagManager by uid, and that object is
                // what later uid comparisons use.
                m_RoleData = BagManager.Inst.GetRoleDataByUid(m_RoleData.uid);
                m_kEntangle.OnShowRole(m_RoleData.baseData.id, m_RoleData.uid);
            }
            InitLeftRoleList();
            ShowFetterCount();
        }));
    }

    private void InitLeftRoleList()
    {
        // An empty list builds nothing. Once items exist, the content child named by the selected
        // role's index is marked selected, falling back to index 0 when the role is not found.
        if (roleList.Count == 0)
        {
            return;
        }
         mLeftScrollList.StartUpdataDragInfo(roleList.Count, RefreshItem, "TSUprefabs/FormationView/FormationFetterWindow_Item");

        mLeftScrollList.InitItemFinish = () => 
        {
            int index = 0;
            for (int i = 0; i < roleList.Count; i++)
            {
                if (roleList[i].uid.Equals(m_RoleData.uid))
                {
                    index = i;
                    break;
                }
            }
            Transform tmpTrans = mLeftScrollList.transform.GetChild(0).Find(index.ToString());
            if (null != tmpTrans)
            {
                ItemPref pre = tmpTrans.GetComponent<ItemPref>();
                if (null != pre)
                {
                    pre.SetSelect(true);
                }
            }
        };
    }
    /// <summary>
    /// The red point shows when the role's config id is in the new-fetter list. A click hides it,
    /// clears every selection, selects this item and shows the role.
    /// </summary>
    private void RefreshItem(Transform t, int index)
    {

        ItemPref _p = t.GetComponent<ItemPref>();
        _p.transform.localScale = Vector3.one;
        _p.SetData(roleList[index], true);
        _p.ShowName(false);

        _p.ShowRedPoint(m_newFetterHeroSidList.Contains(roleList[index].baseConfig.id));

        _p.SetClick((go)=> 
        {
            _p.ShowRedPoint(false);
            SetAllItemUnselected();
            _p.SetSelect(true);
            OnShowRole(roleList[index].baseData.id, roleList[index].uid);
        });



    }
    /// <summary>
    /// Does nothing when the clicked uid is already shown. Otherwise it reloads the role by uid,
    /// updates the entangle panel and refreshes the count.
    /// </summary>
    public void OnShowRole(long sid, string uid)
    {
        if (m_RoleData.uid.Equals(uid))
        {
            return;
        }
        m_RoleData = BagManager.Inst.GetRoleDataByUid(uid);
        m_kEntangle.OnShowRole(sid, uid);
        ShowFetterCount();
    }

    void SetAllItemUnselected()
    {
        Transform tran = mLeftScrollList.transform.GetChild(0);
        for (int i = 0; i < tran.childCount; i++)
        {
            ItemPref pre = tran.GetChild(i).GetComponent<ItemPref>();
            if (null != pre)
            {
                pre.SetSelect(false);
            }
        }
    }

    /// <summary>
    /// Counts the fetter items of type 0 in the role's FetterConfig; with no role or no config, the
    /// label shows 0.
    /// </summary>
    void ShowFetterCount()
    {
        m_fetterCount = 0;
        if(m_RoleData != null)
        { 
            FetterConfig conf = ConfigManager.Instance.GetConfigFromDic<FetterConfig>(m_RoleData.sid);
            if (conf != null)
            {
                for (int i = 0; i < conf.fetterItemArray.Length; i++)
                {
                    FetterItemConfig tmpConf = ConfigManager.Instance.GetConfigFromDic<FetterItemConfig>(conf.fetterItemArray[i]);
                    if (tmpConf.type.Equals(0))
                    {
                        m_fetterCount++;
                    }
                }
            }
        }
        m_fetterCountText.text = Lang.get("FormationFetterWindow_1")+m_fetterCount;
    }

    void OnReceieveCloseView(params object[] args)
    {
        CloseView();
    }

    void CloseView()
    {
        
        ShowWindowManager.Instance.CloseUI(Def.eWindowType.FormationFetterWindow);
        m_newFetterHeroSidList.Clear();
    }
}
