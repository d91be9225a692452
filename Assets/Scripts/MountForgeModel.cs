/*
 * Holds the mount forge UI state as a lazily created singleton: the chosen quality, a movement
 * time starting at 1.0 and the active forge mode. Each of its three queue properties fetches the
 * MountForge message list from MSGQuequeManager and hands back the first entry. The general
 * property returns that entry in any mode, while the Equip and Data variants return it only when
 * ForgeType matches. ForgeType starts at End, so both mode-specific properties return null until a
 * caller sets the mode. QualityPairMgr supplies a colored, localized name for a quality number.
 */
using UnityEngine;
using System.Collections.Generic;

public class MountForgeModel {

    public enum EForgeType
    {
        Equip = 0,
        Data = 1,
        End = 2,  
    }

	private static MountForgeModel instance;

    private float m_MoveTime = 1.0f;//装配时钟

    private ItemQuality m_SelectQuality;

    #region 铸造消息池(物品)
    public MSGQueueItemData MakeTreasureMSGQueue
    {
        get 
        {
            List<MSGQueueItemData> msglist = MSGQuequeManager.Inst.GetMSGQueueListByType(MSGQueueType.MountForge);
            if (msglist.Count == 0)
            {
                return null;
            }
            return msglist[0];
        }
    }
    #endregion

    #region 装备消息池
    public MSGQueueItemData EquipMSGQueue
    {
        get 
        {
            List<MSGQueueItemData> msglist = MSGQuequeManager.Inst.GetMSGQueueListByType(MSGQueueType.MountForge);
            if (msglist.Count == 0)
            {
                return null;
            }

            // This is checked after the empty test, so an empty list gives null in every mode;
            // with a non-empty list, End or Data also gives null here.
            if (ForgeType != EForgeType.Equip)
            {
                return null;
            }
            return msglist[0];
        }
    }
    #endregion

    #region 属性消息池
    public MSGQueueItemData DataMSGQueue
    {
        get 
        {
            List<MSGQueueItemData> msglist = MSGQuequeManager.Inst.GetMSGQueueListByType(MSGQueueType.MountForge);
            if (msglist.Count == 0)
            {
                return null;
            }

            if (ForgeType != EForgeType.Data)
            {
               return null;
            }
            return msglist[0];
        }
    }
    #endregion

    #region 移动时间
    public float MoveTimie
    {
        get { return m_MoveTime; }
        set { m_MoveTime = value; }
    }

    #endregion

    #region 品质选择/
    public ItemQuality SelectQuality
    {
        get { return m_SelectQuality; }
        set { m_SelectQuality = value; }
    }
    /// <summary>
    /// 铸造选择类型
    /// </summary>
    private EForgeType m_ForgeType = EForgeType.End;

    public EForgeType ForgeType
    {
        get { return m_ForgeType; }
        set { m_ForgeType = value; }
    }

    #endregion
    public static MountForgeModel Inst
    {
        get {
            if(MountForgeModel.instance == null){
                instance = new MountForgeModel();

            }
            return instance;
        }
    }
}

public class QualityPairMgr
{
    public QualityPairMgr(int _Quality)
    {
    }

    public static string GetName(int Quality)
    {
        // Example: quality 3 looks up the text key "MountDataNameByIntQuality3" and wraps it in
        // the color GameUtils returns for 3.
        return ColorTools.HandlerTextAddColor(GameUtils.GetColorByQuality(Quality), Lang.get("MountDataNameByIntQuality" + Quality));
    }
}
