/*
 * Drives the hero star-up panel: the constructor looks up child widgets by path once, OnShowRole
 * fills in skill text, attribute lines, costs and the button for one RoleData, and RiseStar sends
 * the request and then calls OnShowRole again to redraw. OnShowRole stores the role and sets
 * m_RiseStarConfig to the current star's config when maxed and to the next star's otherwise.
 * GetAttributeTexts, GetRiseStarCostGold and RiseStar all read both fields, so OnShowRole must run
 * before them. RiseStar and GetRiseStarCostGold walk StarCardCount with the same cutoff at
 * NeedCard.
 */
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using YoukiaUnity.App;

using YoukiaCore;
using YoukiaUnity.GUI.AorUI.Widgets;

using System.Collections.Generic;
/// <summary>
/// 英雄升星界面。
/// </summary>
public class HeroWindowRiseStar : HeroChildPanel
{
    /// <summary>
    /// Root of the panel; ShowWgt and HideWgt toggle it, and every widget lookup starts from it.
    /// </summary>
    private GameObject m_objWgt = null;
    /// <summary>
    /// Used only to play the star-up effect after a successful request.
    /// </summary>
    private HeroWindowController m_parent;
    private RoleData m_RoleData;
    private Text m_descText; //描述文本。

    /// <summary>
    /// Its children receive the attribute lines by index, so it needs at least four Text children.
    /// </summary>
    private GridLayoutGroup m_Grid;

    private Text m_attributeDescText;//属性文本。

    /// <summary>
    /// Shown in place of the button and the cost area when the role is at max star.
    /// </summary>
    private GameObject _MaxObject;

    private Transform m_CostRoot;

    private AorButton m_BtnRiseStar;//升星。

    private RiseStarConfig m_RiseStarConfig; //升星时的配置。
    private Transform m_costMoney;          //升星消耗金币。
    private Transform m_costItem;         //升星消耗玩家卡牌。

    private Vector3 m_costMoneyPosition;          //消耗金币父类容器的初始位置。
    private Vector3 m_costItemPosition;         //消耗玩家卡牌初始位置。
    /// <summary>
    /// Fighting value read just before Star is incremented, so the tip window can show the gain.
    /// </summary>
    private int m_oldFighting;
    /// <summary>
    /// Holds the "now" and "after" skill title groups.
    /// </summary>
    private Transform m_nameRoot;

    private AorButton infoHelpBtn;
    private bool isInfoHelpBtnOpen;
    private GameObject infoHelpPanel;
    private AorButton infoHelpCloseBtn;

    /// <summary>
    /// 初始化函数。
    /// </summary>
    /// <param name="obj"></param>
    /// <param name="parent"></param>
    public HeroWindowRiseStar(GameObject obj, HeroWindowController parent)
    {
        m_objWgt = obj;
        m_parent = parent;
        // The cost widget positions are saved here so OnShowRole can put them back after the
        // no-card layout has moved the money widget to the origin.
        m_CostRoot = m_objWgt.transform.Find("CostRoot");
        m_costMoney = m_CostRoot.Find("costMoney");
        m_costItem = m_CostRoot.Find("costItem");
        m_costMoneyPosition = m_costMoney.localPosition;
        m_costItemPosition = m_costItem.localPosition;
        m_BtnRiseStar = m_objWgt.transform.Find("BtnRiseStar").GetComponent<AorButton>();
        _MaxObject = m_objWgt.transform.Find("MaxObject").gameObject;
        m_descText = m_objWgt.transform.Find("RiseStarIconRoot/DescScrollRect/Lbl_Desc").GetComponent<Text>();
        m_attributeDescText = m_objWgt.transform.Find("RiseStarIconRoot/attributeText").GetComponent<Text>();
        m_nameRoot = m_objWgt.transform.Find("RiseStarIconRoot/nameRoot");
        m_Grid = m_objWgt.transform.Find("RiseStarIconRoot/Grid").GetComponent<GridLayoutGroup>();

        infoHelpPanel = m_objWgt.transform.Find("HeroRiseStarInfoHelp").gameObject;
        infoHelpBtn = m_objWgt.transform.Find("InfoBtn").GetComponent<AorButton>();
        infoHelpCloseBtn = m_objWgt.transform.Find("HeroRiseStarInfoHelp/closeBtn").GetComponent<AorButton>();
        // The info button shows the help panel and its close button hides it again.
        GameUtils.JustAddOneButtonEvent(infoHelpBtn, () =>
        {
            infoHelpPanel.SetActive(true);
        });
        GameUtils.JustAddOneButtonEvent(infoHelpCloseBtn, () =>
        {
            infoHelpPanel.SetActive(false);
        });
    }

    /// <summary>
    /// 显示角色的信息。
    /// </summary>
    /// <param name="roleData"></param>
    public void OnShowRole(RoleData roleData)
    {
        // Stored for RiseStar and the attribute and cost helpers, which all read it later.
        m_RoleData = roleData;
        //描述更新。
        m_descText.text = string.Empty;
        //第一个技能先被替换。
        SkillConfig _SkillConfig = ConfigManager.Instance.GetConfigFromDic<SkillConfig>(m_RoleData.baseConfig.skills[0]);
        //判断升星的当前属性描述是否满了。
        if (m_RoleData.IsMaxStar())
        {
            // At max star only the current level's parameters are used; SkillLv is 1-based, so
            // level 3 reads ParameterArray[2].
            if (_SkillConfig != null)
            {
                //满了用当前等级的属性描述。
                m_descText.text = GameUtils.GetDescWithParameterArray(_SkillConfig.desc, m_RoleData.SkillLv - 1, _SkillConfig.ParameterArray);
            }

            //拿到升星的属性数据。
            m_RiseStarConfig = RoleData.GetRiseStarConfig(m_RoleData.Star, m_RoleData.baseConfig.quality);
        }
        else
        {
            if (_SkillConfig != null)
            {
                // Below max star each parameter becomes "current(->next)" in green, taken from
                // rows SkillLv-1 and SkillLv; with SkillLv 2 and values 10 and 15 the slot reads
                // 10(->15).
                int _arrayLen = _SkillConfig.ParameterArray[m_RoleData.SkillLv - 1].Length; //计算数组的长度。

                string[] _Parameter_1 = new string[_arrayLen]; //声明一个数组放置替换参数值。

                //遍历数组，放置数据。
                for (int _index = 0; _index < _arrayLen; _index++)
                {
                    _Parameter_1[_index] = setColor(_SkillConfig.ParameterArray[m_RoleData.SkillLv - 1][_index])
                        + "(->"+setColor(_SkillConfig.ParameterArray[m_RoleData.SkillLv][_index])+")";
                }
                // The pairs fill desc's {0}, {1}, ... placeholders in order.
                m_descText.text = string.Format(_SkillConfig.desc, _Parameter_1);
            }
            //拿到升星的属性数据。
            m_RiseStarConfig = RoleData.GetRiseStarConfig(m_RoleData.Star + 1, m_RoleData.baseConfig.quality);
        }

        //进度条的属性处理。
        List<string> _attributeCollar = GetAttributeTexts();
        // Line i goes into grid child i, in the order GetAttributeTexts builds them.
        for (int _index = 0; _index < _attributeCollar.Count; _index++)
        {
            Text _text = m_Grid.transform.GetChild(_index).GetComponent<Text>();
            _text.text = _attributeCollar[_index];
        }

        //兵种等级.
        Text _txtSoldierLv = m_objWgt.transform.Find("SoldierRoot/Text").GetComponent<Text>();

        //消耗金币
        Text _txtCostMoneyNum = m_costMoney.Find("Text").GetComponent<Text>();

        //是否需要消耗卡片。
        if (m_RiseStarConfig.NeedCard > 0)
        {
            // When cards are needed, both cost widgets show at their saved positions; the money
            // amount turns red when CheckCoinEnough reports too little.
            m_costMoney.gameObject.SetActive(true);
            m_costItem.gameObject.SetActive(true);
            m_costMoney.localPosition = m_costMoneyPosition;
            m_costItem.localPosition = m_costItemPosition;
            _txtCostMoneyNum.text = PlayerModel.Inst.CheckCoinEnough(ResType.Res_Money, m_RiseStarConfig.Money, false) ? m_RiseStarConfig.Money.ToString() : ColorTools.HandlerTextAddColor(Color.red, m_RiseStarConfig.Money.ToString());

            // The number of owned star cards is compared with NeedCard for the "have/need" label:
            // holding 1 of 2 shows the 1 in red as 1/2.
            List<RoleData> _StarCardRoleData = m_RoleData.StarCardCount();
            ItemPref _ItemPref1 = m_costItem.GetComponent<ItemPref>();
            _ItemPref1.SetData(m_RoleData, false, false);
            // Tapping the card icon opens the item info panel for this role at the icon's
            // position.
            _ItemPref1.SetClick(((obj) =>
            {
                ItemInfoModel.Inst.OpenPanel(m_RoleData, _ItemPref1.transform.position);
            }));
            _ItemPref1.ShowTipCount(false);
            _ItemPref1.ShowStar(false);
            _ItemPref1.ShowTroops(false);
            _ItemPref1.ShowLevel(false);
            string _stringName = "";
            if (_StarCardRoleData.Count < m_RiseStarConfig.NeedCard)
            {
                _stringName = Lang.get("HeroWindowRiseStar_1") + ColorTools.HandlerTextAddColor(Color.red, _StarCardRoleData.Count.ToString()) + "/" + m_RiseStarConfig.NeedCard;  
            }
            else
            {
                _stringName = Lang.get("HeroWindowRiseStar_1") + _StarCardRoleData.Count.ToString() + "/" + m_RiseStarConfig.NeedCard;  
            }
            _ItemPref1.ShowName(true, false,_stringName);  
            _ItemPref1.ShowNameColor(Color.white);
        }
        else
        {
            // With no cards needed, only the money widget shows, moved to the local origin.
            m_costMoney.gameObject.SetActive(true);
            m_costItem.gameObject.SetActive(false);
            m_costMoney.localPosition = Vector3.zero;
            _txtCostMoneyNum.text = PlayerModel.Inst.CheckCoinEnough(ResType.Res_Money, m_RiseStarConfig.Money, false) ? m_RiseStarConfig.Money.ToString() : ColorTools.HandlerTextAddColor(Color.red, m_RiseStarConfig.Money.ToString());
        }

        //角色属性Root。
        Transform _Now = m_nameRoot.Find("now");
        Transform _After = m_nameRoot.Find("after");
        //满星时。
        if (m_RoleData.IsMaxStar())
        {
            // At max star the button, the cost area and the "after" column are hidden and
            // MaxObject is shown.
            _MaxObject.SetActive(true);
            m_BtnRiseStar.gameObject.SetActive(false);
            m_CostRoot.gameObject.SetActive(false);

            //隐藏下一级属性。
            _After.gameObject.SetActive(false);

            _Now.Find("Title/Text").GetComponent<Text>().text = _SkillConfig.name;
            _Now.Find("Title/Text/lv").GetComponent<Text>().text = Lang.get("HeroWindowRiseStar_2"); //最大等级。

            //设置兵种等级。
            _txtSoldierLv.text = Lang.get("HeroView_" + ((SoldierType)m_RoleData.baseConfig.commanderType).ToString()) + setColor((Lang.get("BuildingUpgrade_LV1") + m_RoleData.SoldierLv));
        }
        else
        {
            // Below max star the "now" column shows SkillLv and the "after" column SkillLv+1, and
            // the soldier level gets a green "(->n+1)" suffix.
            _MaxObject.SetActive(false);
            m_BtnRiseStar.gameObject.SetActive(true);
            m_CostRoot.gameObject.SetActive(true);
            _After.gameObject.SetActive(true);

            //当前技能等级。
            _Now.Find("Title/Text").GetComponent<Text>().text = _SkillConfig.name;
            _Now.Find("Title/Text/lv").GetComponent<Text>().text = Lang.get("BuildingUpgrade_LV1") + m_RoleData.SkillLv;

            //下一级技能等级。
            _After.Find("Title/Text").GetComponent<Text>().text = _SkillConfig.name;
            _After.Find("Title/Text/lv").GetComponent<Text>().text = Lang.get("BuildingUpgrade_LV1") + (m_RoleData.SkillLv + 1);

            //设置兵种等级。
            _txtSoldierLv.text = Lang.get("HeroView_" + ((SoldierType)m_RoleData.baseConfig.commanderType).ToString()) + setColor((Lang.get("BuildingUpgrade_LV1") + m_RoleData.SoldierLv)) + "(->" + setColor(((m_RoleData.SoldierLv + 1).ToString())) + ")";
        
        }

        //增加按钮事件。
        GameUtils.JustAddOneButtonEvent(m_BtnRiseStar, RiseStar);
        //按钮置灰。
        bool _CanRiseStar = m_RoleData.CanRiseStar(true);
        // The button is grayed when CanRiseStar(true) is false; RiseStar checks the same call
        // again and shows a float tip when it fails.
        m_BtnRiseStar.SetGray(!_CanRiseStar);
        if (_CanRiseStar)
        {
            //提示字样不置灰。
            Text _Text = m_BtnRiseStar.transform.Find("Text").GetComponent<Text>();
            // When the button is usable, the label's material is cleared so it draws with the
            // default UI material.
            _Text.material = null; //清除材质。
        }
    }

    /// <summary>
    /// Only toggles the root; data is not refreshed here, so OnShowRole must be called to show a
    /// role.
    /// </summary>
    public override void ShowWgt()
    {
        m_objWgt.SetActive(true);
    }

    public override void HideWgt()
    {
        m_objWgt.SetActive(false);
    }

    public override void OnExit()
    {
    }


    /// <summary>
    /// 升星功能。
    /// </summary>
    private void RiseStar()
    {
        //判断是否满级。
        //满级无法升级。
        if (!m_RoleData.IsMaxStar())
        {
            //判断是否可以升级。
            if (m_RoleData.CanRiseStar(true))
            {
                // Listeners are notified with 0 before the request is built.
                YKApplication.Instance.GlobalEvent.DispatchEvent(eName.RoleUpdateStageOrStar, 0);
                StringBuilder _uids = new StringBuilder();
                List<string> _uidList = new List<string>();
                //如果有消耗卡片。
                if (m_RiseStarConfig.NeedCard > 0)
                {
                    // Takes the first NeedCard cards: _offset counts visited entries and breaks
                    // once it reaches NeedCard, so with NeedCard 2 and five cards, indexes 0 and 1
                    // give "uidA,uidB,".
                    int _offset =0;
                    List<RoleData> _StarCardRoleData = m_RoleData.StarCardCount();
                    for(int _index = 0; _index < _StarCardRoleData.Count; _index ++){
                        if(_offset++>= m_RiseStarConfig.NeedCard)
                            break;
                        _uids.Append(_StarCardRoleData[_index].uid);
                        _uids.Append(",");
                        _uidList.Add(_StarCardRoleData[_index].uid);
                    }
                    // Drops the trailing comma, giving "uidA,uidB".
                    _uids.Remove(_uids.Length - 1, 1);
                }


                //若消耗卡片升星或升级超过重生设置的星级或等级，弹窗是否消耗钻石。
                int rebirthCostGold = 0;
                // The lambda captures rebirthCostGold as a variable, so it deducts the value
                // assigned just below it, not the 0 it starts with.
                System.Action _confirmAction = () =>
                {
                    // On the server reply: money is deducted, the consumed cards leave the card
                    // bag, and DeleteRole fires when any uid was sent.
                    GameNetBase.getNet<HeroNet>().RiseStar(m_RoleData.uid, _uids.ToString(),(array) =>
                        {
                            PlayerModel.Inst.UseCoinResource(ResType.Res_Money, m_RiseStarConfig.Money);
                            for (int i = 0; i < _uidList.Count; i++)
                            {
                                BagManager.Inst.RemoveItemDataByUid(ItemBagType.card ,_uidList[i], true);
                            }

                            if (!string.IsNullOrEmpty(_uids.ToString()))
                            {
                                YKApplication.Instance.GlobalEvent.DispatchEvent(eName.DeleteRole, m_RoleData);
                            }

                            // The reply holds three arrays: equipment at index 0, treasure at 1
                            // and other items at 2; a non-empty item array also fires AddRole.
                            ErlArray _ErlArray = array as ErlArray;
                            ErlArray _equipment = _ErlArray.Value[0] as ErlArray;
                            ErlArray _treasure = _ErlArray.Value[1] as ErlArray;
                            ErlArray _ItemArray = _ErlArray.Value[2] as ErlArray;

                            BagManager.Inst.AddBagInfo(ItemBagType.equipment, _equipment);
                            BagManager.Inst.AddBagInfo(ItemBagType.treasure, _treasure);
                            PlayerModel.Inst.ParseAward(_ItemArray, 2);

                            if (_ItemArray.Value.Length != 0)
                            {
                                //更新数据。
                                YKApplication.Instance.GlobalEvent.DispatchEvent(eName.AddRole, m_RoleData);
                            }

                            // Fighting is read before Star++ so the tip window gets the
                            // difference; the panel is then redrawn for the new star, diamonds are
                            // spent, a sound plays and the parent plays its effect.
                            m_oldFighting = m_RoleData.Fighting;
                            m_RoleData.Star++;
                            ShowWindowManager.Instance.OpenUI(Def.eWindowType.FightingTipWindow, m_RoleData.Fighting - m_oldFighting, true);
                            OnShowRole(m_RoleData);
                            PlayerModel.Inst.UseCoinResource(ResType.Res_Rmb, rebirthCostGold);
                            GameAudioManager.Inst.PlaySoundWithConfigID(10004);
                            m_parent.ShowRiseStarEffect(m_RoleData.Star);

                        });
                };

                // A positive diamond cost asks for confirmation and sends only on confirm; a cost
                // of zero sends at once.
                rebirthCostGold =  GetRiseStarCostGold();
                if (rebirthCostGold > 0)
                {
                    PopViewManager.Instance.ShowConfirmView(Lang.get("HeroView_RiseStar_5", rebirthCostGold), "", "", true, obj =>
                    {
                        _confirmAction();
                    }, null);
                }
                else
                {
                    _confirmAction();
                }

                // Skips the float tip, which appears only when CanRiseStar fails; at max star a
                // click does nothing.
                return;
            }

            //如果消耗的卡片不足。
            PopViewManager.Instance.ShowFloatView(Lang.get("HeroWindowRiseStar_3"), 0.5f);
        }
    }


    /// <summary>
    /// 计算升星所消耗的钻石
    /// </summary>
    /// <returns></returns>
    private int GetRiseStarCostGold()
    {
        int star = m_RoleData.Star;
        star = Mathf.Clamp(star, 1, m_RoleData.MaxStar);
        RiseStarConfig _RiseStarConfig = m_RiseStarConfig;
        int gold = 0;
        //如果有消耗卡片。
        if (_RiseStarConfig.NeedCard > 0)
        {
            // Uses the same NeedCard cutoff as RiseStar; each counted card at or above the rebirth
            // star or the rebirth level adds GetRebirthCostGold, so with two cards, one
            // qualifying, and a cost of 50 the result is 50.
            int _offset = 0;
            List<RoleData> _StarCardRoleData = m_RoleData.StarCardCount();
            for (int _index = 0; _index < _StarCardRoleData.Count; _index++)
            {
                if (_offset++ >= _RiseStarConfig.NeedCard)
                    break;
                if (_StarCardRoleData[_index].Star >= BagManager.Inst.GetRebirth_RiseStarReqStar() || _StarCardRoleData[_index].Lv >= BagManager.Inst.GetRebirth_RiseStarReqLv())  //若当前卡片升星或升级超过重生设置的星级或等级
                {
                    gold += BagManager.Inst.GetRebirthCostGold();
                }
            }
        }
        // 0 when no cards are needed or none qualify.
        return gold;
    }

    //生成进度条的属性数据
    private List<string> GetAttributeTexts()
    {
        List<string> _attributes = new List<string>();
        //从升星表取得需要的属性数据。
        RiseStarConfig _config = RoleData.GetRiseStarConfig(m_RoleData.Star, m_RoleData.baseConfig.quality);
        string _angerConfig = string.Empty;
        string _critConfig = string.Empty;
        string _tenacityConfig = string.Empty;
        string _maxSoldier = string.Empty;

        // switchStr below turns a missing or empty value into "0", so every comparison and label
        // has text.
        string _angerNow = GameUtils.GetShowArrAttribureValue(_config.Attribute, "Anger");
        string _critNow = GameUtils.GetShowArrAttribureValue(_config.Attribute, "Crit");
        string _tenacityNow = GameUtils.GetShowArrAttribureValue(_config.Attribute, "Tenacity");
        string _maxSoldierNow = GameUtils.GetShowArrAttribureValue(_config.Attribute, "MaxSoldierCount");

        string _angerNext = GameUtils.GetShowArrAttribureValue(m_RiseStarConfig.Attribute, "Anger");
        string _critNext = GameUtils.GetShowArrAttribureValue(m_RiseStarConfig.Attribute, "Crit");
        string _tenacityNext = GameUtils.GetShowArrAttribureValue(m_RiseStarConfig.Attribute, "Tenacity");
        string _maxSoldierNext = GameUtils.GetShowArrAttribureValue(m_RiseStarConfig.Attribute, "MaxSoldierCount");

        _angerNow = switchStr(_angerNow);
        _critNow = switchStr(_critNow);
        _tenacityNow = switchStr(_tenacityNow);
        _maxSoldierNow = switchStr(_maxSoldierNow);

        _angerNext = switchStr(_angerNext);
        _critNext = switchStr(_critNext);
        _tenacityNext = switchStr(_tenacityNext);
        _maxSoldierNext = switchStr(_maxSoldierNext);

        // At max star both configs describe the same star, so only "+value" is shown.
        if (m_RoleData.IsMaxStar())
        {
            _angerConfig = setColor("+" + _angerNow);
            _critConfig = setColor("+" + _critNow);
            _tenacityConfig = setColor("+" + _tenacityNow);
            _maxSoldier = setColor("+" + _maxSoldierNext);
        }
        else
        {
            // Equal strings give "+10"; different ones give "+10(->15)", and the next value
            // carries no plus sign.
            if (_angerNow.Equals(_angerNext))
            {
                _angerConfig = setColor("+"+_angerNow);
            }
            else
            {
                _angerConfig = setColor("+"+_angerNow) + "(->" + setColor(_angerNext) + ")";
            }

            if (_critNow.Equals(_critNext))
            {
                _critConfig = setColor("+" + _critNow);
            }
            else
            {
                _critConfig = setColor("+" + _critNow) + "(->" + setColor(_critNext) + ")";
            }

            if (_tenacityNow.Equals(_tenacityNext))
            {
                _tenacityConfig = setColor("+" + _tenacityNow);
            }
            else {
                _tenacityConfig = setColor("+" + _tenacityNow) + "(->" + setColor(_tenacityNext) + ")";
            }

            if (_maxSoldierNow.Equals(_maxSoldierNext))
            {
                _maxSoldier = setColor("+" + _maxSoldierNow);
            }
            else
            {
                _maxSoldier = setColor("+" + _maxSoldierNow) + "(->" + setColor(_maxSoldierNext) + ")";
            }

        }

        // The order anger, crit, tenacity, max soldier matches the grid children that OnShowRole
        // fills by index.
        _attributes.Add(Lang.get("Anger") + _angerConfig);
        _attributes.Add(Lang.get("Crit") + _critConfig);
        _attributes.Add(Lang.get("Tenacity") + _tenacityConfig);
        _attributes.Add(Lang.get("MaxSoldierCount") + _maxSoldier);

        return _attributes;
    }

    //加上自己的颜色。
    string setColor(string content)
    {
        // The one green used for every value and arrow suffix in this panel.
        Color _c = new Color(0.49803922f, 0.6901961f, 0.36862746f);
        return ColorTools.HandlerTextAddColor(_c, content); //绿色。
    }

    string switchStr(string content)
    {
        // A null or empty value becomes "0", so a missing Crit entry shows as "+0".
        if (string.IsNullOrEmpty(content))
        {
            return "0";
        }
        return content;
    }
}
