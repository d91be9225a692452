/*
 * Shows a collection catalogue of treasure configs, marking which ones the player has collected.
 * The config table is loaded on awake and then cut down to displayable entries. The quality tags
 * are built only from qualities that remain after that cut. The player's collected list is fetched
 * asynchronously. Only when it arrives are the "collected/total" text and the tag bar set up.
 * Picking a tag filters and sorts the configs and feeds them to a recycling scroll list. That list
 * fills each row on demand.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using System;
using YoukiaUnity;
using FrameWork;
using UnityEngine.UI;
using YoukiaCore;
using YoukiaUnity.GUI;

/// <summary>
/// 图鉴宝物界面
/// </summary>

public class TreasureIllustrateView:GuiTreeController
{
    /// <summary>
    /// The numeric values of the colour members match EquipConfig.quality, so they are cast to int
    /// to compare. Exclusive is 0, which is also the default value of mSelectClassify.
    /// </summary>
    public enum TreasureSortType
    {
        Exclusive,
        Red=5,
        Orange=4,
        Purple=3,
        Blue=2,
        Green=1,
        All=6
    }

    /// <summary>
    /// Tag indices map straight into this list, so it must stay in the same order as the tag names
    /// passed to the tag manager.
    /// </summary>
    private List<TreasureSortType> m_nSortType = new List<TreasureSortType>();
    private PageTagManager m_kTopPageTagManager;
    private ScrollRect m_kScrollRect;
    private MyScrollList m_kMyScrollList;
    private TreasureSortType mSelectClassify;

    public override void OnAwake()
    {
        base.OnAwake();
        m_nGeneralConfigS =YoukiaCore.ConfigManager.Instance.GetConfigDic<EquipConfig>();
        m_topPageTag = transform.Find("TopPageTag").gameObject;
        m_kTopPageTagManager = transform.Find("TopPageTag").GetComponent<PageTagManager>();
        m_kMyScrollList = transform.Find("HeroPanel/ScrollList").GetComponent<MyScrollList>();
        m_kScrollRect = transform.Find("HeroPanel/ScrollList").GetComponent<ScrollRect>();
        mCollectDesc = transform.Find("CollectDesc").GetComponent<Text>();
        m_equipQualityList = new List<int>();
    }

    private EquipConfig[] m_nGeneralConfigS;
    private List<int> m_equipQualityList;
    private List<CollectData> m_nCollectDatas = new List<CollectData>(); //玩家身上已获得宝物的数据
    private GameObject m_topPageTag;
    private Text mCollectDesc;           //收集图鉴数量(已获得/总数量)
    
    /// <summary>
    /// 初始化界面
    /// </summary>
    protected override void Initialization()
    {
        base.Initialization();
        // Filtering must come before collecting qualities and before the count in InitCollectDesc,
        // so hidden configs never create a tag or count toward the total.
        FilterHeroShow();
        for (int i = 0; i < m_nGeneralConfigS.Length; i++)
        {
            m_equipQualityList.Add(m_nGeneralConfigS[i].quality);
        }
        List<string> typeNames = new List<string>();
        typeNames.Add(Lang.get("TreasureType_All"));
        m_nSortType.Add(TreasureSortType.All);
        if (m_equipQualityList.Contains((int)TreasureSortType.Red))
        {
            typeNames.Add(Lang.get("TreasureType_Red"));
            m_nSortType.Add(TreasureSortType.Red);
        }
        if (m_equipQualityList.Contains((int)TreasureSortType.Orange))
        {
            typeNames.Add(Lang.get("TreasureType_Orange"));
            m_nSortType.Add(TreasureSortType.Orange);
        }
        if (m_equipQualityList.Contains((int)TreasureSortType.Purple))
        {
            typeNames.Add(Lang.get("TreasureType_Purple"));
            m_nSortType.Add(TreasureSortType.Purple);
        }
        if (m_equipQualityList.Contains((int)TreasureSortType.Blue))
        {
            typeNames.Add(Lang.get("TreasureType_Blue"));
            m_nSortType.Add(TreasureSortType.Blue);
        }
        if (m_equipQualityList.Contains((int)TreasureSortType.Green))
        {
            typeNames.Add(Lang.get("TreasureType_Green"));
            m_nSortType.Add(TreasureSortType.Green);
        }
        // More than five names means "All" plus all five qualities are present, so the tag bar is
        // moved to make room.
        if (typeNames.Count > 5)
        {
            m_topPageTag.transform.localPosition = new Vector3(-280f, 190f, 0);
        }
        // The tag bar and its change handler are only set up inside this callback. A tag change
        // therefore never runs before the collected data has been stored.
        PlayerModel.Inst.GetAllGetIllustrateTreasure(delegate(List<CollectData> _ret)
        {
            m_nCollectDatas = _ret;
            InitCollectDesc();
            m_kTopPageTagManager.needInitCallBack = true;
            m_kTopPageTagManager.InitData(typeNames, OnTopTagChange, null, new Vector2(123, 0), 0, false, "Ui/TagIcon/TagIcon2_RGB");
            PlayerModel.Inst.HasGetNewCollectTreasure = false;
        });
    }
    /// <summary>
    /// 切换第二页标签
    /// </summary>
    /// <param name="index"></param>
    /// <param name="nobj"></param>
    /// <param name="oldobj"></param>
    private void OnTopTagChange(int index, GameObject nobj, GameObject oldobj)
    {
        // The index is the tag position, which matches the position in m_nSortType. For example,
        // with only purple and green present, index 2 is Green.
        mSelectClassify = m_nSortType[index]; //获得选择的二级标签
        RefreshGeneralView();
    }

    /// <summary>
    /// 获取宝物收集图鉴数量个人得到/总数量
    /// </summary>
    private void InitCollectDesc()
    {
        // The total is the filtered config count, not the full table.
        mCollectDesc.text = Lang.get("IllustrateHandBook_CollectDesc", m_nCollectDatas.Count, m_nGeneralConfigS.Length);
    }

    /// <summary>
    /// 过滤不需要展示的宝物数据
    /// </summary>
    private void FilterHeroShow()
    {
        List<EquipConfig> dataList = m_nGeneralConfigS.ToList<EquipConfig>();
        // The loop walks backwards so RemoveAt does not shift entries that have not been checked
        // yet.
        for (int i = dataList.Count - 1; i >= 0; i--)
        {
            if (dataList[i].bagType != 10 || !dataList[i].NeedShow)
            {
                dataList.RemoveAt(i);
            }
        }
        m_nGeneralConfigS = dataList.ToArray();
    }

    /// <summary>
    /// 刷新显示
    /// </summary>
    private void RefreshGeneralView()
    {
        List<EquipConfig> generalShowData = GetSelectData();
        ClearAllItemShow();
        // The scroll list calls this delegate with a row transform and a data index for each row
        // it shows. Rows may be reused, so the item component is created only when missing.
        m_kMyScrollList.StartUpdataDragInfo(generalShowData.Count, (_GetTransform, _Index) =>
        {
            IllustrateViewItem value = _GetTransform.GetComponent<IllustrateViewItem>();
            if (null == value)
            {
                value = _GetTransform.gameObject.AddComponent<IllustrateViewItem>();
            }
            bool haveGet = false;
            bool isNew = false;
            // The config id is matched against the collected Sid. If several entries match, the
            // last one decides isNew.
            for (int i = 0; i < m_nCollectDatas.Count; i++)
            {
                if (m_nCollectDatas[i].Sid == (int)generalShowData[_Index].id)
                {
                    haveGet = true;
                    isNew = m_nCollectDatas[i].IsNew;
                }
            }
            value.InitTreasureItem(haveGet, isNew, generalShowData[_Index], new YoukiaCore.CallBack(() =>
            {
                // The lambda captures generalShowData from this refresh, so a click opens the
                // config shown when the row was last filled.
                EquipmentModel.Instance.OpenEquipTipView(generalShowData[_Index]);
            }));
        },"TSUprefabs/Common/Items/TreasureIllustrateItem", 0, null);
    }

    /// <summary>
    /// 清除之前显示内容
    /// </summary>
    private void ClearAllItemShow()
    {

        if(m_kMyScrollList.Items == null)
        {
            return;
        }
        // Empty slots in Items are skipped. Every non-null slot is expected to already carry an
        // IllustrateViewItem.
        for (int i = 0; i < m_kMyScrollList.Items.Count; i++)
        {
            if (m_kMyScrollList.Items[i] == null)
            {
                continue;
            }
            IllustrateViewItem heroitem = m_kMyScrollList.Items[i].GetComponent<IllustrateViewItem>();
            heroitem.ClearHeroItem();
        }
    }
    //获得选择的数据list
	private List<EquipConfig> GetSelectData()
	{
		List<EquipConfig> retData = new List<EquipConfig>();
		for (int i = 0; i < m_nGeneralConfigS.Length; i++)
        {
			// Exclusive keeps only configs with a non-empty ExclusiveArray. A colour tag keeps
			// only configs whose quality equals the enum value.
			if(mSelectClassify ==  TreasureSortType.Exclusive) 
            {
				if(m_nGeneralConfigS[i].ExclusiveArray.Length > 0)
                {
					retData.Add(m_nGeneralConfigS[i]);
				}
			}
            else if(mSelectClassify == TreasureSortType.All)
            {
				retData.Add(m_nGeneralConfigS[i]);
				// Re-sorting after each add leaves the final list in descending quality. For
				// example, qualities 3, 5, 1 become 5, 3, 1. List.Sort is not stable, so configs
				// of equal quality may change order.
				retData.Sort(EquipSortComparer);
			}
            else
            {
				if(m_nGeneralConfigS[i].quality == (int)mSelectClassify)
                {
					retData.Add(m_nGeneralConfigS[i]);
				}
			}
		}
		return retData;
    }
    //按品质排序
    private int EquipSortComparer(EquipConfig a,EquipConfig b)
    {
        // A higher quality returns -1 so it sorts first. Equal qualities return 0.
        int num = 0;
        if (a.quality > b.quality)
        {
            num = -1;
        }
        else if (a.quality < b.quality)
        {
            num = 1;
        }
        return num;
    }
}
