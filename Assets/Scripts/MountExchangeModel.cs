/*
 * Keeps one lazily created MountExchangeModel holding two public, replaceable ItemData lists, one
 * for exchange items and one for collected items, plus a shared, writable selection count of 10.
 */
using UnityEngine;
using System.Collections.Generic;

public class MountExchangeModel : ModelBase
{

    /// <summary>
    /// 选择数量要求
    /// </summary>
    public static int SELECT_NUM = 10;

    public static MountExchangeModel Inst
    {
        get
        {
            // Created on first access and never reset in this class, so both lists persist for the
            // rest of the run.
            if (MountExchangeModel.instance == null)
            {
                instance = new MountExchangeModel();

            }
            return instance;
        }
    }

    private static MountExchangeModel instance;
    /// <summary>
    /// 兑换的MsgItem
    /// </summary>
    private List<ItemData> m_ExchangeDataList = new List<ItemData>();
    private List<ItemData> m_GetDataList = new List<ItemData>();



    #region Single Select

    #region Sinle Select

    public enum MountSelectType
    {
        Qualit = 1,//品质
        Mount = 2,//坐骑
        Equip = 3,//坐骑装备
        Map = 4,//地图
    }

    #endregion

    public string GetSelectLang(MountSelectType type)
    {
        return "1";
    }

    #endregion

    //领取 奖励
    public List<ItemData> ExchangeDataList
    {
        get { return m_ExchangeDataList; }
        set { m_ExchangeDataList = value;}
    }

    //领取装备 下阶奖励
    public List<ItemData> GetDataList
    {
        get { return m_GetDataList; }
        set { m_GetDataList = value; }
    }
   
}
