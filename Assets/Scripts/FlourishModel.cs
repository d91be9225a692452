/*
 * Tracks a regenerating point pool. The current value lives on PlayerModel, while the cap,
 * recovery interval and leftover recovery time live here. Init loads the cap base and price from
 * config entry 1, computes the interval and subscribes to interval-change events.
 * UpdateFlourishPoint works out the cap once, then turns elapsed seconds into points on each call.
 * UpdateBuff turns the cap into a bonus tier and the gap below the cap into a negative percentage,
 * then broadcasts recalculation events; the remaining methods format display strings and run a
 * refill purchase.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using YoukiaCore;
using YoukiaUnity.App;
using YoukiaUnity.YoukiaGame;

public class FlourishModel : ModelBase
{
    private static FlourishModel m_Instance;
    public static FlourishModel Instance {
        get
        {
            if (m_Instance == null) {
                m_Instance = new FlourishModel();
            }
            return m_Instance;
        }
    }

    public int FlourishPoint
    {
        get
        {
            // Read from and written to the player's data, so changes made there show up here.
            return PlayerModel.Inst.FlourishPiont;
        }
    }
    public int MaxFlourishPoint {
        get
        {
            return m_nFlourishMaxPoint;
        }
    }
    public int FlourishLastRecoverTime {
        get
        {
            return m_nFlourishLastRecoverTime;
        }
    }

    /// <summary>
    /// Holds at most one pair, the config attribute id and the reached tier index, refilled by
    /// UpdateBuff.
    /// </summary>
    List<KeyValuePair<long, int>> m_AttrIdDic_Cur = new List<KeyValuePair<long, int>>();
    public List<KeyValuePair<long, int>> AttrIdDic_Cur
    {
        get
        {
            return m_AttrIdDic_Cur;
        }
    }

    /// <summary>
    /// Holds at most one entry, the negative percentage for being below the cap.
    /// </summary>
    List<AttrData> m_nDebuffAttr = new List<AttrData>();
    public List<AttrData> DebuffAttrs
    {
        get
        {
            return m_nDebuffAttr;
        }
    }
    
    int m_nFlourishMaxPoint;
    int m_nFlourishLastRecoverTime;//单位 秒
    /// <summary>
    /// Seconds carried between UpdateFlourishPoint calls that have not yet added up to a whole
    /// point.
    /// </summary>
    float m_nRemaingNum;
    float m_nRecoverInternalTime;//单位 秒
    /// <summary>
    /// Set after the first cap calculation in UpdateFlourishPoint and cleared by Dispose.
    /// </summary>
    bool m_bCalcMaxPoint;
    int m_nInitialValue;
    FlourishConfig m_Config;
    float m_nFlourishPrice;

    public FlourishModel() {
        m_Config = ConfigManager.Instance.GetConfigFromDic<FlourishConfig>(1,null);
    }

    public void Init(int lastRecoverTime) {
        m_AttrIdDic_Cur.Clear();
        m_nDebuffAttr.Clear();

        m_nInitialValue = m_Config.initValue;
        m_nFlourishPrice = m_Config.price;
        m_nRemaingNum = 0;
        m_nFlourishLastRecoverTime = lastRecoverTime;
        // The interval must exist before recovery is counted; UpdateBuff here uses whatever cap is
        // stored at this moment.
        UpdateRecoverInternal();
        UpdateBuff();
        YKApplication.Instance.GlobalEvent.AddEvent(eName.Flourish_Internal_Update,OnReceiveRecoverBuffUpdate);
    }

    public void UpdateAtferBuilingUpgrade(int upValue) {
        // Adds the upgrade value to the current points before the cap is recomputed from
        // buildings.
        PlayerModel.Inst.FlourishPiont += upValue;
        UpdateMaxPoint();
    }

    void OnReceiveRecoverBuffUpdate(params object[] obj) {
        UpdateRecoverInternal();
    }

    public void UpdateRecoverInternal() {
        // The interval is the level's base interval divided by the value the attribute model
        // returns for base 1 under the recovery-speed attribute, so 60 seconds with a result of
        // 1.5 gives 40 seconds per point.
        int cfgValue = PlayerModel.Inst.GetUserConfigByLevel(PlayerModel.Inst.Lv).FlourishRecoveryInterval;
        m_nRecoverInternalTime = (float)((float)cfgValue / AddAttrModel.Instance.GetFinalValueAfterAttrInfluence(1d, AddAttrType.Flourish_RecoverSpeed));
    }

    public void UpdateFlourishPoint()
    {
        if (!m_bCalcMaxPoint) {
            UpdateMaxPoint();
            m_bCalcMaxPoint = true;
        }
        
        //吃力值大于等于上限不再更新体力
        if (FlourishPoint >= m_nFlourishMaxPoint) {
            // Zeroing the timestamp makes timing restart from the first call after the points drop
            // below the cap.
            m_nFlourishLastRecoverTime = 0;
            return;
        }

        int curTime = YoukiaCore.TimeKit.GetSecondTime();
        if (m_nFlourishLastRecoverTime == 0) {
            m_nFlourishLastRecoverTime = curTime;
        }

        //可恢复体力的值
        float recoverPoint = (curTime - m_nFlourishLastRecoverTime) / m_nRecoverInternalTime;
        // Whole intervals count directly, and the remainder builds up in m_nRemaingNum so partial
        // progress survives the per-call timestamp reset. With interval 40, 100 seconds elapsed
        // and 25 carried, 2.5 gives 2 points and the carry becomes 45. That yields 1 more point
        // and leaves 5, so value is 3.
        m_nRemaingNum += (curTime - m_nFlourishLastRecoverTime) % m_nRecoverInternalTime;
        int remaing = (int)(m_nRemaingNum / m_nRecoverInternalTime);

        int value = (int)recoverPoint + remaing;
        if (remaing > 0)
        {
            m_nRemaingNum -= m_nRecoverInternalTime * remaing;
        }

        if (value > 0)
        {
            // Recovery never lifts points past the cap, though the event still reports the
            // uncapped value.
            if (FlourishPoint + value > m_nFlourishMaxPoint)
            {
                PlayerModel.Inst.FlourishPiont = m_nFlourishMaxPoint;
            }
            else
            {
                PlayerModel.Inst.FlourishPiont += value;
            }

            UpdateBuff();
            Main.Inst.GlobalEvent.DispatchEvent(eName.OnResUpdate, ResType.Res_Flourish, value);
        }

        // Reset on each call so the next call counts only new seconds.
        m_nFlourishLastRecoverTime = YoukiaCore.TimeKit.GetSecondTime();
    }
    public int GetFlourishRecoverTime() {
        if (FlourishPoint >= m_nFlourishMaxPoint)
        {
            m_nFlourishLastRecoverTime = 0;
            return 0;
        }

        int curTime = YoukiaCore.TimeKit.GetSecondTime();
        if (m_nFlourishLastRecoverTime == 0)
        {
            m_nFlourishLastRecoverTime = curTime;
        }

        float intervalTime = m_nRecoverInternalTime;
        // Seconds to full equal missing points times the interval minus the seconds since the last
        // update, so 3 missing points, interval 40 and 10 elapsed seconds give 110.
        return (int)((m_nFlourishMaxPoint - FlourishPoint) * intervalTime - (curTime - m_nFlourishLastRecoverTime));
    }

    public bool IsFlourishMax()
    {
        return FlourishPoint >= m_nFlourishMaxPoint;
    }

    public void UpdateMaxPoint()
    {
        m_nFlourishMaxPoint = m_nInitialValue + BuildingManager.Inst.GetAllBuildingSAwardcasfactor();
        UpdateBuff();
    }

    public void UpdateBuff()
    {
        // Picks the last threshold the cap reaches. Thresholds 100, 200, 300 with cap 250 give
        // index 1, and a cap below all of them leaves -1 and no bonus.
        int index = -1;
        List<int> valueList = new List<int>(m_Config.value);
        for (int i = 0; i < valueList.Count; ++i)
        {
            if (m_nFlourishMaxPoint >= valueList[i])
            {
                index = i;
            }
        }

        m_AttrIdDic_Cur.Clear();

        if (index >= 0)
        {
            m_AttrIdDic_Cur.Add(new KeyValuePair<long, int>(m_Config.attr, index));
        }

        m_nDebuffAttr.Clear();
        if (m_nFlourishMaxPoint > 0 && this.FlourishPoint < m_nFlourishMaxPoint)
        {
            AttrData attr = new AttrData((AddAttrType)m_Config.debuffId);
            // The debuff fraction is -(cap - points) / cap, so cap 200 with 150 points gives
            // -0.25; the cap > 0 test keeps this from dividing by zero.
            attr.m_nPercent = (float)(m_nFlourishMaxPoint - FlourishPoint) / m_nFlourishMaxPoint * -1;
            attr.m_bShowPercent_Percent = true;
            m_nDebuffAttr.Add(attr);
        }

        // Tell listeners to redraw and to recalculate both the tier-bonus source and the debuff
        // source.
        YKApplication.Instance.GlobalEvent.DispatchEvent(eName.Flourish_Update);
        YKApplication.Instance.GlobalEvent.DispatchEvent(eName.AddAttrRecalculate, AddAttrSource.Flourish_CurValue, false);
        YKApplication.Instance.GlobalEvent.DispatchEvent(eName.AddAttrRecalculate, AddAttrSource.Flourish_Debuff, false);
    }

    public List<string> GetAttrDesc() {
        List<string> temList = new List<string>();
        // One line per threshold: the threshold text followed by that tier's attribute
        // descriptions.
        int count = m_Config.value.Length;
        string descValue = "";
        for (int i = 0; i < count; i++) {
            if (i < m_Config.value.Length)
            {
                descValue = string.Format("{0}:{1}", Lang.get("Flourish_ReachMaxValue", m_Config.value[i]), AddAttrModel.Instance.GetAllAttrDesc(m_Config.attr, i, ','));
            }
            else
            {
                descValue = "";
            }
            
            temList.Add(descValue);
        }

        return temList;
    }

    public KeyValuePair<string,string> GetSumAttrDesc() {

        // Returns the final percentage text and its breakdown. With cap 200, 150 points and a tier
        // bonus of 0.1, the penalty is -25, the bonus 10 and the total 85, shown in red. The
        // breakdown reads (100%-25%+10%) with colour tags.
        double attrValue = 0;
        List<AttrData> attrDataList = new List<AttrData>();
        if (m_AttrIdDic_Cur.Count > 0) {
            attrDataList = AddAttrModel.Instance.GetSumCalcAttrData(m_AttrIdDic_Cur[0].Key, m_AttrIdDic_Cur[0].Value,false);
            if (attrDataList.Count > 0) {
                attrValue = attrDataList[0].m_nPercent * 100;
            }
        }
        
        double temVal = 0;
        if (m_nFlourishMaxPoint > 0)
        {
            temVal = (float)(m_nFlourishMaxPoint - FlourishPoint) / m_nFlourishMaxPoint * -100; ;
        }

        //颜色
        string temColor = "";
        string subColor = "";
        if (temVal != 0)
        {
            temColor = string.Format("<color=#e66666>-{0}%</color>",Math.Round(Math.Abs(temVal),0));
        }
        if (attrValue > 0)
        {
            subColor = string.Format("<color=#7fb05e>+{0}%</color>", Math.Round(attrValue,0));
        }

        //最终值
        double allTemVal = 100 + temVal + attrValue;
        string allTmeColor = "";
        if (allTemVal >= 100)
        {
            allTmeColor = string.Format("{0}%",Math.Round(allTemVal,0));
        }
        else
        {
            allTmeColor = string.Format("<color=#e66666>{0}%</color>", Math.Round(allTemVal,0));
        }

        string colorData = "";
        if (temVal != 0 || attrValue != 0)
        {
            colorData = string.Format("(100%{0}{1})", temColor, subColor);
        }
        

        return new KeyValuePair<string, string>(allTmeColor, colorData);
    }

    public string GetCurAttrDesc() {
        // A gap of zero or more shows the missing points and the rounded penalty in red, with -0
        // at the cap; points above the cap fall to the grey branch, which shows zero values.
        int point = m_nFlourishMaxPoint - FlourishPoint;

        if (point >= 0)
        {
            string colorStr = "";

            colorStr = "e66666";

            string valueDesc = "";
            double temVal = 0;
            if (m_nFlourishMaxPoint > 0)
            {
                temVal = (float)(m_nFlourishMaxPoint - FlourishPoint) / m_nFlourishMaxPoint * -100; ;
            }

            if (string.IsNullOrEmpty(colorStr))
            {
                valueDesc = point.ToString();
            }
            else
            {
                valueDesc = string.Format("<color=#{0}>{1}</color>", colorStr, point);
            }

            string attrValue = "";
            if (temVal != 0)
            {
                attrValue = Math.Round(temVal,0).ToString();
            }
            else
            {
                attrValue = "-0";
            }

            string temSub = string.Format("{0}<color=#{1}>{2}%</color>", Lang.get(((AddAttrType)m_Config.debuffId).ToString()),colorStr, attrValue);
            string finalDesc = Lang.get("Flourish_LoseValue", valueDesc);
            return string.Format("{0}，{1}",finalDesc,temSub);
        }
        else
        {
            string temSub = string.Format("{0}-0%", Lang.get(((AddAttrType)m_Config.debuffId).ToString()));
            string finalDesc = Lang.get("Flourish_LoseValue", 0);
            return string.Format("<color=#828282>{0}，{1}</color>", finalDesc, temSub);
        }
    }

    public string GetMaxAttrDesc() {
        // Same tier search as UpdateBuff; when no tier is reached the first threshold is shown
        // greyed, which needs at least one configured threshold.
        int index = -1;
        List<int> valueList = new List<int>(m_Config.value);
        for (int i = 0; i < valueList.Count; ++i)
        {
            if (m_nFlourishMaxPoint >= valueList[i])
            {
                index = i;
            }
        }
        if (index >= 0)
        {
            string temSubStr = AddAttrModel.Instance.GetAllAttrDesc(m_Config.attr, index,',',true);
            string temSubStr2 = Lang.get("Flourish_ReachMaxValue", m_Config.value[index]);
            return string.Format("{0}，{1}", temSubStr2, temSubStr);
        }
        else
        {
            string temSubStr = AddAttrModel.Instance.GetAllAttrDesc(m_Config.attr, 0);
            string temSubStr2 = Lang.get("Flourish_ReachMaxValue", m_Config.value[0]);
            return string.Format("<color=#828282>{0}，{1}</color>", temSubStr2, temSubStr);
        }
    }

    public string GetRecoverSpeedDesc() {
        // Points per hour rounded up, so a 40-second interval gives 90.
        int speed = Mathf.CeilToInt((3600f / m_nRecoverInternalTime));
        return string.Format("{0}{1}/{2}", speed, Lang.get("Unit_Point"), Lang.get("Unit_Hour"));
    }

    public int GetRecoverImmediateCost() {
        int subPoint = m_nFlourishMaxPoint - FlourishPoint;
        // Price per missing point rounded up, so price 1.5 with 3 missing points costs 5.
        int cost = Mathf.CeilToInt(m_nFlourishPrice * subPoint);

        return cost;
    }

    public void SendBuyFlourish() {
        // Both checks run locally before the purchase request; the callback receives the cost to
        // deduct.
        if (IsFlourishMax()) {
            PopViewManager.Instance.ShowFloatView(Lang.get("Tips_FlourishReachMax"));
            return;
        }
        int cost = GetRecoverImmediateCost();
        if (PlayerModel.Inst.GetCoinCount(ResType.Res_Rmb) < cost) {
            PopViewManager.Instance.ShowFloatView(Lang.get("Tips_RmbNotEnough"));
            return;
        }

        GameNetBase.getNet<UserInfoNet>().SendPurchase(PurchaseType.Flourish, OnBuyFlourishBack);
    }

    void OnBuyFlourishBack(int cost)
    {
        PopViewManager.Instance.ShowFloatView(Lang.get("Tips_BuySucceed"));
        PlayerModel.Inst.UseCoinResource(ResType.Res_Rmb, cost);
        // The refill amount is the gap at callback time, which brings the points up to the current
        // cap.
        PlayerModel.Inst.AddCoinResource(ResType.Res_Flourish, m_nFlourishMaxPoint - FlourishPoint);
        UpdateBuff();
    }

    public override void Dispose()
    {
        base.Dispose();
        m_AttrIdDic_Cur.Clear();
        m_nDebuffAttr.Clear();

        // Clearing the flag and the instance makes the next Instance access build a new model that
        // recomputes the cap on its first update.
        m_bCalcMaxPoint = false;
        Main.Inst.GlobalEvent.RemoveEvent(eName.Flourish_Internal_Update, OnReceiveRecoverBuffUpdate);

        m_Instance = null;

    }
}
