/*
 * Picks how many times to sweep the current level, from 1 up to the remaining attempts, keeping a
 * slider, plus and minus buttons and a cost readout in step. Initialization takes a CallBack<int>
 * from the first start argument, and InitView computes the remaining attempts from LevelModel's
 * current level. Each change to m_currentTimes goes through UpdateSlider to redraw. Sweeping
 * checks PvePoint against strength times count, then closes the window and passes the count to the
 * callback. While open, the window listens for UIClosed so it can use a Res_Pve item after the
 * shop closes.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;
using YoukiaUnity.App;
using YoukiaCore;
using YoukiaUnity.GUI.AorUI;
using YoukiaUnity.GUI.AorUI.layout;
using YoukiaUnity.GUI.AorUI.Core;
using YoukiaGame;

public class LevelSweepWindow : MonoSwitch
{
    private Text m_TipContent;
    private Text m_CostText;
    private Text m_SelectText;
    private AorButton m_btnAdd;
    private AorButton m_btnSub;
    private Slider m_Slider;
    private AorButton m_btnClose;
    private AorWindowBase m_AorWindowBase;

    private AorButton m_btnSweep;
    private CallBack<int> m_callBack;
    private LevelItemData m_LevelItemData;
    private float m_remainTimes;
    private GameObject m_Mask;
    private Transform m_Transform;
    /// <summary>
    /// Selected sweep count, starting at 1; each change clamps it to m_remainTimes above and, where
    /// applied, to 1 below.
    /// </summary>
    private float m_currentTimes = 1;
    protected override void Initialization()
    {
        base.Initialization();

        m_Transform = transform;

        m_Mask = m_Transform.Find("Mask").gameObject;
        m_Mask.SetActive(false);

        m_AorWindowBase = GetComponent<AorWindowBase>();
        m_TipContent = m_Transform.Find("Window#/Bg/Text").GetComponent<Text>();
        m_CostText = m_Transform.Find("Window#/Op/Cost/Cost/Text").GetComponent<Text>();
        m_SelectText = m_Transform.Find("Window#/Buy_Sld/Num/Text").GetComponent<Text>();
        m_btnAdd = m_Transform.Find("Window#/Buy_Sld/Btn_Add").GetComponent<AorButton>();
        m_btnSub = m_Transform.Find("Window#/Buy_Sld/Btn_Sub").GetComponent<AorButton>();
        m_Slider = m_Transform.Find("Window#/Buy_Sld/Slider").GetComponent<Slider>();
        m_btnClose = m_Transform.Find("Window#/closeBtn").GetComponent<AorButton>();

        m_btnSweep = m_Transform.Find("Window#/Op/BtnSweep").GetComponent<AorButton>();

        // StartArgs[0] must be a CallBack<int>, otherwise the cast throws.
        m_callBack = (CallBack<int>)m_AorWindowBase.StartArgs[0];
        InitView();
    }

    private void InitView()
    {
        m_LevelItemData = LevelModel.Instance.CurrentLevelItemData;
        // Remaining attempts = config.maxTimes minus AllFightTimes.
        m_remainTimes = m_LevelItemData.config.maxTimes - m_LevelItemData.AllFightTimes;
        m_TipContent.text = Lang.get("LevelSweepWindow_1") + " " + m_remainTimes + "）";

        UpdateSlider();
        m_Slider.onValueChanged.AddListener(SliderValueChanged);

        GameUtils.JustAddOneButtonEvent(m_btnAdd, AddBtn);
        GameUtils.JustAddOneButtonEvent(m_btnSub, SubBtn);
        GameUtils.JustAddOneButtonEvent(m_btnSweep, SweepBtn);
        GameUtils.JustAddOneButtonEvent(m_btnClose, CloseView);

        Main.Inst.GlobalEvent.AddEvent(GameEvent.UIClosed, OnUIClosed);

    }

    private void SliderValueChanged(float value)
    {
        // Slider value maps to a count by truncation. With 7 remaining, a value of 0.5 gives 3.5,
        // which becomes 3; a value of 0.05 gives 0, which is clamped to 1. UpdateSlider then snaps
        // the slider to 3/7.
        var f = m_remainTimes * value;

        m_currentTimes = (int)(f);
        m_currentTimes = m_currentTimes > m_remainTimes ? m_remainTimes : m_currentTimes;
        m_currentTimes = m_currentTimes < 1 ? 1 : m_currentTimes;
        UpdateSlider();
    }

    private void UpdateSlider()
    {
        m_Slider.value = m_currentTimes / (float)m_remainTimes;
        m_SelectText.text = (int)(m_currentTimes) + "/" + m_remainTimes;
        // Cost = config.strength times count, truncated: strength 6 and count 3 need 18. PvePoint
        // is shown in red when it is below that.
        int needPoint = (int)(m_LevelItemData.config.strength * m_currentTimes);
        if (PlayerModel.Inst.PvePoint >= needPoint)
        {
            m_CostText.text = needPoint + "/" + PlayerModel.Inst.PvePoint;
        }
        else
        {
            m_CostText.text = needPoint + "/" + ColorTools.HandlerTextAddColor(Color.red,PlayerModel.Inst.PvePoint.ToString());
        }
    }

    private void AddBtn()
    {
        m_currentTimes += 1;
        m_currentTimes = m_currentTimes > m_remainTimes ? m_remainTimes : m_currentTimes;
        UpdateSlider();
    }

    private void SubBtn()
    {
        m_currentTimes -= 1;
        m_currentTimes = m_currentTimes < 1 ? 1 : m_currentTimes;
        UpdateSlider();
    }

    private void SweepBtn()
    {
        float usePoint = m_LevelItemData.config.strength * m_currentTimes;
        if (usePoint > PlayerModel.Inst.PvePoint)
        {
            CommonModel.Inst.ResNotEought(ResType.Res_Pve, Lang.get("LevelDetailWindow_14"), false, InitView);
            return;
        }
            
        // The window closes before the callback runs, and the callback receives the count cast to
        // int.
        CloseView();
        if (m_callBack != null)
            m_callBack((int) m_currentTimes);
    }

    private void CloseView()
    {
        ShowWindowManager.Instance.CloseUI(Def.eWindowType.LevelSweepWindow, null);
        // The UIClosed listener is removed only here.
        Main.Inst.GlobalEvent.RemoveEvent(GameEvent.UIClosed, OnUIClosed);
    }

    private void OnUIClosed(params object[] args)
    {
        // args[1] carries the closed window's name. After ShopMallWindow closes, if a Res_Pve
        // recovery item exists, the one with the smallest useResult[0][1] is used and InitView
        // runs again.
        string u = args[1] as string;

        //精力道具使用
        if (u == "ShopMallWindow")
        {
            int index = BagViewModel.Inst.GetResPropBagViewIndex(ResType.Res_Pve);
            if (index != -1)
            {
                List<ItemData> list = BagManager.Inst.GetRecoveryItemListWithResType(ResType.Res_Pve);
                list = list.OrderBy(v => GameUtils.Str2Int(v.baseData.useResult[0][1])).ToList();
                PropUseManager.Inst.UseProp(list[0], InitView, true);
            }
        }

    }
}
