/*
 * Edits guild recruitment conditions: whether joining needs an application, whether any one or all
 * conditions must hold, and minimum player and town levels. Initialization asks the server for the
 * current conditions and stores four integers. Only after that reply does it build the two option
 * groups and hook the close button. Every option click changes a field and rebuilds its group,
 * which resets the check marks and listeners from the fields. Closing sends the fields to the
 * server and closes the window in the reply callback.
 */
using static Def;
using UnityEngine;
using UnityEngine.UI;
using YoukiaUnity.GUI;
using YoukiaUnity.GUI.AorUI.layout;

public class SociatyRecruitWindow : GuiTreeController
{
    private YoukiaUnity.GUI.AorUI.layout.AorWindowBase m_AorWindowBase;//弹出框组件

    private AorButton m_close; //关闭按钮

    private int m_needApply;//是否需要申请 0 不需要 1 需要

    private int m_applySet;//各个条件判断的逻辑设置 0 表示(一个条件满足即可) 1 表示(所有条件需要满足) 

    private int m_needPlayerLevel;//申请者等级要求 0 不指定 

    private int m_needPlayerCityLevel;// 申请者城镇等级要求 0 不指定 

    /// <summary>
    /// Restore value for the player level. It is saved when the level is unchecked or "any" mode is
    /// picked, and read back when the level is checked again.
    /// </summary>
    private int m_oldNeedPlayerLevel;//用户ui上面的输入条件缓存

    private int m_oldNeedPlayerCityLevel;//用户ui上面的输入条件缓存
    
    private Transform m_Transform;

    protected override void Initialization()
    {
        base.Initialization();

        m_Transform = this.transform;

        m_AorWindowBase = GetComponent<YoukiaUnity.GUI.AorUI.layout.AorWindowBase>();

        Transform ui = transform.Find("Window#");
        m_close = ui.Find("closeBtn").GetComponent<AorButton>();//关闭
       

        // Nothing is built until this reply arrives. The array is read by position: apply flag,
        // any/all mode, player level, town level.
        GameNetBase.getNet<SociatySystemNet>().GetCondition(SociatySystemModel.Inst.MySociatyData.Uid, erlArray =>
        {
            m_needApply = GameUtils.Str2Int(erlArray.Value[0].getValueString());
            m_applySet = GameUtils.Str2Int(erlArray.Value[1].getValueString());
            m_needPlayerLevel = GameUtils.Str2Int(erlArray.Value[2].getValueString());
            m_needPlayerCityLevel = GameUtils.Str2Int(erlArray.Value[3].getValueString());

            m_oldNeedPlayerLevel = m_needPlayerLevel;
            m_oldNeedPlayerCityLevel = m_needPlayerCityLevel;

            Init();

            // The close button is hooked only after the fields are loaded. Closing through it
            // therefore sends the server's values, not the default zeros.
            m_close.onClick.AddListener(Close);

        });
    }

    //初始化整个ui界面
    private void Init()
    {
        initUpRoot();
        initDownRoot();
    }

    private void initUpRoot()
    {
        Transform root = m_Transform.Find("Window#/Panel/UpRoot");

        AorButton btn0 = root.Find("Item0").GetComponent<AorButton>();
        AorButton btn1 = root.Find("Item1").GetComponent<AorButton>();

        GameObject hook0 = btn0.transform.Find("hook").gameObject;
        GameObject hook1 = btn1.transform.Find("hook").gameObject;

        // One check mark shows when m_needApply is 0 or 1. Any other value shows neither.
        hook0.SetActive(m_needApply == 0);
        hook1.SetActive(1 == m_needApply);

        // Each click sets the field and rebuilds this group, so the check marks always follow
        // m_needApply.
        GameUtils.JustAddOneButtonEvent(btn0, () =>
        {
            m_needApply = 0;

            initUpRoot();
        });

        GameUtils.JustAddOneButtonEvent(btn1, () =>
        {
            m_needApply = 1;
            initUpRoot();

        });
    }
    private void initDownRoot()
    {
        Transform root = m_Transform.Find("Window#/Panel/DownRoot");

        AorButton btn0 = root.Find("Item0").GetComponent<AorButton>();
        AorButton btn1 = root.Find("Item1").GetComponent<AorButton>();

        AorButton btn1_0 = root.Find("Item1_0").GetComponent<AorButton>();
        AorButton btn1_1 = root.Find("Item1_1").GetComponent<AorButton>();

        GameObject hook0 = btn0.transform.Find("hook").gameObject;
        GameObject hook1 = btn1.transform.Find("hook").gameObject;

        GameObject _hook1_0 = btn1_0.transform.Find("hook").gameObject;
        GameObject _hook1_1 = btn1_1.transform.Find("hook").gameObject;

        // A level of 0 means "not required" and leaves its check mark off.
        hook0.SetActive(m_applySet == 0);
        hook1.SetActive(1 == m_applySet);

        _hook1_0.SetActive(m_needPlayerLevel != 0);
        _hook1_1.SetActive(m_needPlayerCityLevel != 0);

        GameUtils.JustAddOneButtonEvent(btn0, () =>
        {
            m_applySet = 0;

            // Choosing "any" saves the current levels as restore values for when a level is
            // checked again.
            m_oldNeedPlayerLevel = m_needPlayerLevel;
            m_oldNeedPlayerCityLevel = m_needPlayerCityLevel;

            initDownRoot();
        });

        GameUtils.JustAddOneButtonEvent(btn1, () =>
        {
            m_applySet = 1;
            initDownRoot();
        });

        GameUtils.JustAddOneButtonEvent(btn1_0, () =>
        {
            // The toggle reads the check mark's visibility after flipping it. Unchecking saves the
            // level and sets it to 0. Checking restores the saved value clamped to 5..60: a saved
            // 0 becomes 5 and 72 becomes 60.
            _hook1_0.SetActive(!_hook1_0.activeInHierarchy);
          
            if (!_hook1_0.activeInHierarchy)
            {
                m_oldNeedPlayerLevel = m_needPlayerLevel;
                m_needPlayerLevel = 0;
            }
            else
            {
                m_needPlayerLevel = m_oldNeedPlayerLevel;
                m_needPlayerLevel = Mathf.Clamp(m_needPlayerLevel, 5, 60);
            }

            initDownRoot();
        });

        GameUtils.JustAddOneButtonEvent(btn1_1, () =>
        {
            // Same toggle for town level, clamped to 1..40: a saved 0 becomes 1.
            _hook1_1.SetActive(!_hook1_1.activeInHierarchy);

            if (!_hook1_1.activeInHierarchy)
            {
                m_oldNeedPlayerCityLevel = m_needPlayerCityLevel;
                m_needPlayerCityLevel = 0;
            }
            else
            {
                m_needPlayerCityLevel = m_oldNeedPlayerCityLevel;
                m_needPlayerCityLevel = Mathf.Clamp(m_needPlayerCityLevel, 1, 40);
            }

            initDownRoot();
        });

        // In "any" mode the level check boxes are grayed out. Their listeners are removed after
        // being added above, so the removal must stay after the adding. The level steppers are not
        // rebuilt in this mode.
        if(m_applySet == 0)//只要一个条件满足即可
        {
            btn1_0.SetGray(true);
            btn1_1.SetGray(true);

            btn1_0.onClick.RemoveAllListeners();
            btn1_1.onClick.RemoveAllListeners();

        }
        else
        {
            btn1_0.SetGray(false);
            btn1_1.SetGray(false);

            Transform trans = null;

            // A stepper is active only when its level is checked. The bounds 5..60 and 1..40 match
            // the clamps used when checking.
            trans = root.transform.Find("root1_0"); //玩家等级输入区域
            initPlayerLevelRoot(trans, 5, 60, _hook1_0.activeInHierarchy);

            trans = root.transform.Find("root1_1");
            initPlayerCityLevelRoot(trans, 1,40, _hook1_1.activeInHierarchy);

        }

    }

    //玩家等级ui调节
    private void initPlayerLevelRoot(Transform root,int min,int max,bool btnFunc)
    {
        AorButton btn0 = root.Find("leftBtn").GetComponent<AorButton>();
        AorButton btn1 = root.Find("rightBtn").GetComponent<AorButton>();

        Text _numText = root.Find("TextBg/Text").GetComponent<Text>();

        // Shows the current level even when the stepper is disabled, so an unchecked level shows
        // 0.
        _numText.text = m_needPlayerLevel.ToString();

        if (btnFunc)
        {
            GameUtils.JustAddOneButtonEvent(btn0, () =>
            {
                // Each press moves the level by one, then clamps it. At 5, pressing left stays 5;
                // at 60, pressing right stays 60.
                m_needPlayerLevel--;
                m_needPlayerLevel = Mathf.Clamp(m_needPlayerLevel, min, max);

                _numText.text = m_needPlayerLevel.ToString();
            });

            GameUtils.JustAddOneButtonEvent(btn1, () =>
            {
                m_needPlayerLevel++;
                // The label is refreshed inside the handler because this group is not rebuilt on a
                // step.
                m_needPlayerLevel = Mathf.Clamp(m_needPlayerLevel, min, max);

                _numText.text = m_needPlayerLevel.ToString();
            });
        }
        else
        {
            btn0.onClick.RemoveAllListeners();
            btn1.onClick.RemoveAllListeners();
        }
       
    }

    //玩家城镇等级ui调节
    private void initPlayerCityLevelRoot(Transform root, int min, int max, bool btnFunc)
    {
        AorButton btn0 = root.Find("leftBtn").GetComponent<AorButton>();
        AorButton btn1 = root.Find("rightBtn").GetComponent<AorButton>();

        Text _numText = root.Find("TextBg/Text").GetComponent<Text>();

        // Works like the player level stepper, but for town level within 1..40. At 40, pressing
        // right stays 40.
        _numText.text = m_needPlayerCityLevel.ToString();

        if (btnFunc)
        {
            GameUtils.JustAddOneButtonEvent(btn0, () =>
            {
                m_needPlayerCityLevel--;
                m_needPlayerCityLevel = Mathf.Clamp(m_needPlayerCityLevel, min, max);

                _numText.text = m_needPlayerCityLevel.ToString();
            });

            GameUtils.JustAddOneButtonEvent(btn1, () =>
            {
                m_needPlayerCityLevel++;
                m_needPlayerCityLevel = Mathf.Clamp(m_needPlayerCityLevel, min, max);

                _numText.text = m_needPlayerCityLevel.ToString();
            });
        }
        else
        {
            btn0.onClick.RemoveAllListeners();
            // With the level unchecked, its arrows do nothing and the label keeps showing 0.
            btn1.onClick.RemoveAllListeners();
        }
    }

    //关闭按钮
    private void Close()
    {
        // Arguments go in the order apply flag, mode, town level, player level. The window closes
        // only in the reply callback, so without a reply it stays open.
        GameNetBase.getNet<SociatySystemNet>().SetCondition(m_needApply, m_applySet,m_needPlayerCityLevel,m_needPlayerLevel,() =>
        {
            ShowWindowManager.Instance.CloseUI(Def.eWindowType.SociatyRecruitWindow);
        });
    }
}
