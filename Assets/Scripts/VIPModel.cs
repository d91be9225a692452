/*
 * Lazily created singleton that answers VIP questions from VipConfig rows keyed by VIP level,
 * using the player's current VipLv. UpdateVipAttr rebuilds a one-entry attribute list for the
 * current level and broadcasts AddAttrRecalculate. The neighbouring-level getters clamp to
 * 0..MaxVIPLV. HasCanBuyVipGift scans the VIP shop for a buyable gift bag, which drives the red
 * point until SetShowOverForActivity sets the shown flag. Dispose clears the list and drops the
 * instance, so the next Inst access builds a fresh model.
 */
using UnityEngine;
using SDK;
using DG.Tweening;
using System.Collections.Generic;
using YoukiaCore;

public class VIPModel : ModelBase
{
    private static VIPModel mInst;
    public static VIPModel Inst
    {
        get
        {
            if (mInst == null)
            {
                mInst = new VIPModel();
            }
            return mInst;
        }
    }
    public int HasRechargeIngot
    {
        get
        {
            return PlayerModel.Inst.GetHasConsumeVIPIngot();
        }
    }

    /// <summary>
    /// Cached on first read as the VipConfig count minus one, which assumes levels run from 0
    /// without gaps. A value of -1 marks it as not yet computed.
    /// </summary>
    private int mMaxVIPLV = -1;
    /// <summary>
    /// 最高VIP等级
    /// </summary>
    public int MaxVIPLV
    {
        get
        {
            if (mMaxVIPLV < 0)
            {
                mMaxVIPLV = ConfigManager.Instance.GetConfigDic<VipConfig>().Length - 1;
            }
            return mMaxVIPLV;
        }
    }
    private List<KeyValuePair<long, int>> m_AttrIdDic = new List<KeyValuePair<long, int>>();
    public List<KeyValuePair<long, int>> AttrIdDic
    {
        get
        {
            return m_AttrIdDic;
        }
    }

    /// <summary>
    /// Does nothing when the current level has no config. Otherwise the list ends up holding the
    /// level's AttrAddition id paired with 0, and listeners learn from ifChangeFightValue whether
    /// to recompute fight value.
    /// </summary>
    public void UpdateVipAttr()
    {
        bool ifRecalculate = false;
        long vipLv = PlayerModel.Inst.VipLv;
        VipConfig config = ConfigManager.Instance.GetConfigFromDic<VipConfig>(vipLv);
        if (config != null)
        {
            ifRecalculate = config.ifChangeFightValue;
            m_AttrIdDic.Clear();
            if (config != null)
            {
                long AttId = config.AttrAddition;
                m_AttrIdDic.Add(new KeyValuePair<long, int>(AttId, 0));
            }

            Main.Inst.GlobalEvent.DispatchEvent(eName.AddAttrRecalculate, AddAttrSource.Vip, ifRecalculate);
        }
    }

    #region 
    /// <summary>
    /// Scans upward from the current level for the first config whose BuildingQueue exceeds the
    /// current one, returning null if none up to MaxVIPLV does. Example: at level 3 with queue 2,
    /// if level 5 first has queue 3, level 5's config is returned.
    /// </summary>
    public VipConfig GetNextCanAddBuildingVipConfig()
    {
        VipConfig result = null;
        int _Lv = PlayerModel.Inst.VipLv;
        int _Building = GetCurrentBaseConfig().BuildingQueue;
        for (; _Lv <= this.MaxVIPLV; ++_Lv)
        {
            VipConfig _Config = GetBaseConfigBy(_Lv);
            if (_Config.BuildingQueue > _Building)
            {
                result = _Config;
                break;
            }
        }
        return result;
    }
    #endregion

    #region 
    public VipConfig GetCurrentBaseConfig()
    {
        int _Lv = PlayerModel.Inst.VipLv;
        return ConfigManager.Instance.GetConfigFromDic<VipConfig>(_Lv);
    }

    /// <summary>
    /// 获取上一个
    /// </summary>
    /// <returns></returns>
    public VipConfig GetPreBaseCoonfig()
    {
        int _Lv = PlayerModel.Inst.VipLv - 1;
        _Lv = _Lv < 0 ? 0 : _Lv;
        return ConfigManager.Instance.GetConfigFromDic<VipConfig>(_Lv);
    }
    /// <summary>
    /// 获取下一个
    /// </summary>
    /// <returns></returns>
    public VipConfig GetNextBaseConfig()
    {
        int _Lv = PlayerModel.Inst.VipLv + 1;
        // Clamped, so a player at MaxVIPLV gets the top config again instead of a missing level.
        _Lv = _Lv > this.MaxVIPLV ? this.MaxVIPLV : _Lv;
        return ConfigManager.Instance.GetConfigFromDic<VipConfig>(_Lv);
    }
    /// <summary>
    /// 获取指定的
    /// </summary>
    /// <param name="_QueryLV"></param>
    /// <returns></returns>
    public VipConfig GetBaseConfigBy(int _QueryLV)
    {
        return ConfigManager.Instance.GetConfigFromDic<VipConfig>(_QueryLV);
    }
    #endregion

    /// <summary>
    /// 弹出条件判定
    /// </summary>
    public bool IsCanShowAndOverForActivity
    {
        get
        {
            return (isShowOverForActivity) == false && this.HasCanBuyVipGift();
        }
    }

    /// <summary>
    /// 弹出过节日活动界面
    /// </summary>
    public void SetShowOverForActivity()
    {
        isShowOverForActivity = true;
        Main.Inst.GlobalEvent.DispatchEvent(eName.ActivityRedPointUpdate, Def.ActivityScriptName_VipGift);
    }

    /// <summary>
    /// 检测系统红点
    /// </summary>
    /// <returns></returns>
    public bool CheckShowRedPoint()
    {
        return IsCanShowAndOverForActivity;
    }

    private bool isShowOverForActivity = false;
    /// <summary>
    /// Checks the gift bags of levels 1 through the current level and returns true on the first one
    /// the VIP shop allows buying. It returns false when the VIP shop entry is null.
    /// </summary>
    public bool HasCanBuyVipGift()
    {
        int level = PlayerModel.Inst.VipLv;

        //VIP等于0级时不可领取
        if (level == 0) return false;

        for (int i = 1; i <= level; i++)
        {
            VipConfig config = GetBaseConfigBy(i);
            ShopData shop = ShopModel.Instance.ShopDic[ Def.ShopType.VIP];
            if (shop == null)
            {
                Log.Warning("Not Get VIPShop Info");
                return false;
            }

            if (shop.IsAbleToBuy(config.GiftBag, false))
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// 获取世界聊天免费次数
    /// </summary>
    /// <returns></returns>
    public int GetWorldChatFreeTime()
    {
        int level = PlayerModel.Inst.VipLv;
        VipConfig cfg = ConfigManager.Instance.GetConfigFromDic<VipConfig>((long)level);
        return cfg == null ? 0 : cfg.worldChatTime;
    }

    public override void Dispose()
    {
        base.Dispose();

        m_AttrIdDic.Clear();
        // Clearing the static field lets Inst construct a new model on next access.
        mInst = null;
    }
}
