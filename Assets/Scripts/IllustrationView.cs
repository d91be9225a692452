/*
 * Builds the collection window. On initialization it loads a handbook frame into the HandBookBG
 * holder. Only inside that load's callback does it set up the two-tab bar and the close button,
 * and start loading the general and treasure panels into their own background holders. Switching
 * tabs toggles which of the two holders is active. The tab bar is shown only when the Treasury
 * building is at least level 1 and its function is open. Each asynchronous load drops its result
 * if the view has already been destroyed.
 */
using UnityEngine;
using YoukiaUnity.Resource;
using YoukiaUnity.App;
using YoukiaUnity.GUI;
using static Def;
using YoukiaCore;
using System.Collections.Generic;
using FrameWork;
using UnityEngine.UI;
using YoukiaBridge;

/// <summary>
/// 图鉴界面 
/// </summary>
public class IllustrationView : GuiTreeController
{
    //通用图鉴相关
    private GameObject m_objInfo;

    private GameObject m_objInfo2;
    //------
    //   宝物图鉴相关

    private GameObject m_objTreasureIllustration;

    private GameObject m_objGeneralIllustration;
    //------

    private PageTagManager m_pageTag;
    private Transform m_rightPageTagPos;
    private AorButton m_closeBtn;

    private GameObject m_treasureIllustrateBg;
    private GameObject m_generalIllustrateBg;
    private GameObject m_handbookBg;

    /// <summary>
    /// Looks up the tab anchor and the three background holders by child name; Initialization and
    /// every load callback rely on these having been found here first.
    /// </summary>
    public override void OnAwake()
    {
        base.OnAwake();
        m_rightPageTagPos = transform.Find("RightPageTagPref");
        m_treasureIllustrateBg = transform.Find("TreasureIllustrateBG").gameObject;
        m_generalIllustrateBg = transform.Find("GeneralIllustrateBG").gameObject;
        m_handbookBg = transform.Find("HandBookBG").gameObject;

    }


    /// <summary>
    /// 初始化一些数据
    /// </summary>
    protected override void Initialization()
    {
        base.Initialization();

        m_pageTag = m_rightPageTagPos.GetComponent<PageTagManager>();

        List<string> pagenameList = new List<string>();
        pagenameList.Add(Lang.get("AddAttrSource_HeroCollect"));
        pagenameList.Add(Lang.get("WineShopWindow_Info_3"));

        m_pageTag.needInitCallBack = true;

        // Everything after this load depends on the frame, since the close button is found inside
        // it. The tabs and close button therefore exist only once this callback runs, and a null
        // result leaves the window without them.
        YKApplication.Instance.GetManager<ResourcesManager>().LoadObject("TSUprefabs/Illustrate/GeneralIllustrateHandebookBG", (obj) =>
        {
            if (obj == null)
                return;
            // Unity's overloaded equality makes a destroyed component compare equal to null. If
            // the window closed before the load finished, the loaded instance is destroyed instead
            // of being parented to a dead holder.
            if (this == null)
            {
                GameObject.Destroy(((FResourceRefKeeper)obj).gameObject);
                return;
            }

            FResourceRefKeeper target = obj as FResourceRefKeeper;
            target.transform.SetParent(m_handbookBg.transform, false);

            m_objInfo = target.gameObject;

            // Tab order matches pagenameList: index 0 is the first name and index 1 the second,
            // which OnLeftTagChange maps to the general and treasure holders.
            m_pageTag.InitData(pagenameList, OnLeftTagChange, null, new Vector2(0, -50), 0, false, "Ui/TagIcon/TagIcon2_RGB");
            m_rightPageTagPos.localPosition = new Vector2(530, -167);

            m_closeBtn = m_objInfo.transform.Find("CloseBtn").GetComponent<AorButton>();
            m_closeBtn.onClick.AddListener(OnCloseBtn);

            LoadObjcetPrefab();

            // Only the second tag, index 1, gets a red point bound to the treasure collection
            // type; the loop passes over every other tag.
            List<GameObject> objectList= m_pageTag.GetTagObjects();
            for (int i = 0; i < objectList.Count; i++)
            {
                if (i == 1)
                {
                    RedPointPref redPointPref = GameUtils.GetChild<RedPointPref>(objectList[i], "RedPointPref");
                    redPointPref.Init(RedPointType.TreasureIllustrate);
                }
            }
            // Both conditions must hold for the tab bar to be shown. For example, a Treasury at
            // level 0 hides it even if the function is open. The unlock event is dispatched each
            // time the bar is shown here.
            int TreasuryOpenLv = BuildingManager.Inst.GetBuildingLv(BuildingSID.Treasury);
            if (TreasuryOpenLv >= 1 && FunctionModel.Instance.IsOpen(FUNCTION_ID.Treasury, false))
            {
                m_pageTag.gameObject.SetActive(true);
                YKApplication.Instance.GlobalEvent.DispatchEvent(eName.OnTreasureViewUnlock);
            }
            else
            {
                m_pageTag.gameObject.SetActive(false);
            }
            
        });

    }

    /// <summary>
    /// Index 0 shows the general holder and any other index shows the treasure holder.
    /// OpenTreasureIllustrate fires only on the first treasure visit, because the stored flag is
    /// set just before dispatching.
    /// </summary>
    private void OnLeftTagChange(int index, GameObject nobj, GameObject oldobj)
    {
        if (index == 0)
        {
            m_generalIllustrateBg.SetActive(true);
            m_treasureIllustrateBg.SetActive(false);
        }
        else
        {
            m_generalIllustrateBg.SetActive(false);
            m_treasureIllustrateBg.SetActive(true);
            if (!PlayerPrefsManager.Instance.GetIfTreasureIllstrateHasLooked())
            {
                PlayerPrefsManager.Instance.SetTreasureIllstrateHasLooked();
                YKApplication.Instance.GlobalEvent.DispatchEvent(eNameUI.OpenTreasureIllustrate);
            }
        }
    }


    /// <summary>
    /// Starts two independent loads whose callbacks may finish in either order. Each parents its
    /// panel under its own holder, and both write m_objInfo2, so it ends up holding whichever panel
    /// arrived last.
    /// </summary>
    private void LoadObjcetPrefab()
    {
        YKApplication.Instance.GetManager<ResourcesManager>().LoadObject("TSUprefabs/Illustrate/TreasureIllustrateView", (obj) =>
        {
            if (obj == null)
                return;
            if (this == null)
            {
                GameObject.Destroy(((FResourceRefKeeper)obj).gameObject);
                return;
            }

            FResourceRefKeeper target = obj as FResourceRefKeeper;
            target.transform.SetParent(m_treasureIllustrateBg.transform, false);

            m_objInfo2 = target.gameObject;
            m_objTreasureIllustration = m_objInfo2.gameObject;

        });
        YKApplication.Instance.GetManager<ResourcesManager>().LoadObject("TSUprefabs/Illustrate/GeneralIllustrateHandebook", (obj) =>
        {
            if (obj == null)
                return;
            if (this == null)
            {
                GameObject.Destroy(((FResourceRefKeeper)obj).gameObject);
                return;
            }
            FResourceRefKeeper target = obj as FResourceRefKeeper;
            target.transform.SetParent(m_generalIllustrateBg.transform, false);

            m_objInfo2 = target.gameObject;
            m_objGeneralIllustration = m_objInfo2.gameObject;
        });
    }

    private void OnCloseBtn()
    {
        ShowWindowManager.Instance.CloseUI(eWindowType.IllustrationView);
    }
}
