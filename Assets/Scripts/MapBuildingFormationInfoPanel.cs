/*
 * Fills a formation view with seven slots, two strategy slots and four summary texts, for either
 * the player's own formation or another player's. OnAwake caches every child reference by fixed
 * child names, so it must run before either RefreshPanel overload. Both overloads write the
 * summary texts, pass the strategy ids to RefreshStrategy, then walk the slots: slot 6 shows the
 * armament, and slots 0 to 5 show the role at that position or an empty placeholder. The overloads
 * differ mainly in where roles come from: a list searched by position, or a dictionary keyed by
 * position.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using YoukiaUnity.App;
using YoukiaUnity.GUI;
using YoukiaCore;

/// <summary>
/// 地图上编队查看窗口通用的编队查看部分
/// 注!使用的资源和Window放到了一起!
/// </summary>
public class MapBuildingFormationInfoPanel : MonoSwitch
{
    /// <summary>
    /// Summary texts under the Info child, filled with localized format strings by both
    /// RefreshPanel overloads.
    /// </summary>
    private Text powerText;
    private Text soliderNumText;
    private Text weaponText;
    private Text bearText;

    /// <summary>
    /// One Transform per strategy slot, the children "0" and "1" of StrategyPanel; RefreshStrategy
    /// reads one id for each entry.
    /// </summary>
    private List<Transform> strategyItems;
    /// <summary>
    /// Indices 0 to 5 match a role's position index, and index 6 is the armament slot.
    /// </summary>
    private List<ItemPref> formationItems;          //每个格子(6个武将+1个武器)

    public override void OnAwake()
    {
        base.OnAwake();

        // All lookups below use fixed child names; a missing child leaves a null that throws on
        // its first later use.
        Transform info = transform.Find("Info");

        powerText = info.Find("PowerValue").GetComponent<Text>();
        soliderNumText = info.Find("SoldierCount").GetComponent<Text>();
        weaponText = info.Find("WeaponCount").GetComponent<Text>();
        bearText = info.Find("Bear").GetComponent<Text>();

        strategyItems = new List<Transform>();

        Transform strategyPanel = transform.Find("StrategyPanel");
        // Exactly two strategy slots are looked up, so any list handed to RefreshStrategy needs at
        // least two entries.
        for (int i = 0; i < 2; i++)
        {
            strategyItems.Add(strategyPanel.Find(i.ToString()));
        }

        //每个阵型格子
        formationItems = new List<ItemPref>();
        // Slots are the children named "0" to "6" directly under this transform; their list order
        // is the position index the refresh loops compare against.
        for (int i = 0; i < 7; i++)
        {
            formationItems.Add(transform.Find(i.ToString()).GetComponent<ItemPref>());
        }
    }

    /// <summary>
    /// 使用自己数据刷新
    /// </summary>
    public void RefreshPanel(FormationData _data)
    {
        // Each value is inserted into a localized format string by key; the other overload uses
        // the same four keys.
        powerText.text = Lang.get("MapFormationInfoWindow_Info3", _data.GetFighting());
        soliderNumText.text = Lang.get("MapFormationInfoWindow_Info4", _data.GetCurrentSoilderCount());
        weaponText.text = Lang.get("MapFormationInfoWindow_Info5", _data.GetCurrentWeaponCount());
        bearText.text = Lang.get("MapFormationInfoWindow_Info6", _data.GetBearLoad());

        // A new list is built from SkillArray; it must hold at least two ids for RefreshStrategy.
        RefreshStrategy(new List<long>(_data.SkillArray));

        List<RoleData> _roleList = _data.GetRoleList();
        for (int i = 0; i < formationItems.Count; i++)
        {
            // index is a per-iteration copy of i, so the Find predicate below captures the current
            // slot.
            int index = i;
            ItemPref item = formationItems[i];
            //最后一个为兵符
            if (index == 6)
            {
                ArmamentData data = _data.CurrentArmamentData;
                if (data != null)
                {
                    item.SetData(data, true);
                    // Star 0 adds no suffix; for example Star 3 on an armament named X shows
                    // "X+3".
                    string star = data.Star == 0 ? "" : "+" + data.Star.ToString();
                    item.ShowName(true, true, data.BaseData.name + star);
                }
                else
                {
                    item.SetData(null, true);
                    item.ShowName(true, false, Lang.get("QuickFormationQueuezEmptyArmant"));
                }
                // The armament slot hides its star, level, soldier type and slider in both
                // branches.
                item.ShowStar(false);
                item.ShowLevel(false);
                item.ShowSoldierType(false);
                item.ShowSlider(0f, false);
            }
            else
            {
                // Roles are matched by CurrentPositionIndex, not by list order; no match gives
                // null and the empty branch. If two roles share a position, Find returns the
                // first.
                RoleData roleData = _roleList.Find(_value => _value.CurrentPositionIndex == index);
                if (roleData != null)
                {
                    item.SetData(roleData);

                    // The child ItemPrefBase gets the quality and the small icon, named by
                    // appending "_Small" to the configured icon.
                    item.GetComponentInChildren<ItemPrefBase>().SetData(roleData.baseConfig.quality, roleData.baseConfig.icon + "_Small");
                    // Stars are reset to zero here, then set again from roleData.Star a few lines
                    // below.
                    item.ShowStar(true, 0);     //重新刷新显示星星
                    item.ShowSoldierType(true);
                    item.ShowLevel(true);
                    item.ShowTroops(false);

                    //从武将身上拿的星级就不用访问服务端了
                    int star = roleData.Star;
                    item.ShowStar(true, star, true, 7);

                    // Both the soldier count and the equipment count are shown against
                    // MaxSoldierCount.
                    item.transform.Find("HPSlider/Text").GetComponent<Text>().text = roleData.CurrentSoldierCount + "/" + roleData.MaxSoldierCount;
                    
                    item.transform.Find("WeaponSlider/Text").GetComponent<Text>().text = roleData.CurrentEquipInfo.equip_count + "/" + roleData.MaxSoldierCount;
                    // Multiplying by 1f makes these float divisions, e.g. 300 of 1000 soldiers
                    // gives 0.3 instead of the integer result 0.
                    item.ShowSlider(roleData.CurrentSoldierCount * 1f / roleData.MaxSoldierCount, true);
                    item.ShowWeaponSlider(roleData.CurrentEquipInfo.equip_count * 1f / roleData.MaxSoldierCount, true);

                    //等级
                    item.ShowName(true, true, roleData.name);

                    //基础的话先不管,只显示进阶的阶数
                    string levelStr = roleData.Stage == 0 ? "" : "+" + roleData.Stage.ToString();
                    // The suffix built above is empty for Stage 0 and "+2" for Stage 2; its colour
                    // follows the role's quality.
                    Text quality = item.transform.Find("nameBG/Text/Text").GetComponent<Text>();
                    quality.color = GameUtils.GetColorByQuality(roleData.Quality);
                    quality.text = levelStr;
                }
                else
                {
                    // Empty position: each text and slider on the slot is reset, so nothing from a
                    // role shown in an earlier refresh remains.
                    item.SetData(null, true);
                    item.ShowStar(false);
                    item.ShowLevel(false);
                    item.ShowTroops(false);
                    item.ShowSoldierType(false);
                    item.ShowSlider(0f, true);
                    item.ShowWeaponSlider(0f, true);
                    item.ShowName(true, true, Lang.get("QuickFormationQueuezEmpty3"));
                    item.transform.Find("nameBG/Text/Text").GetComponent<Text>().text = "";
                    item.transform.Find("WeaponSlider/Text").GetComponent<Text>().text = "";
                    item.transform.Find("HPSlider/Text").GetComponent<Text>().text = Lang.get("QuickFormationQueuezEmpty1");
                }
            }
        }
    }

    /// <summary>
    /// 使用别人的数据刷新
    /// </summary>
    /// <param name="_data"></param>
    public void RefreshPanel(OtherFormationData _data)
    {
        // Another player's formation gives the same four values through fields and getters instead
        // of FormationData's methods.
        powerText.text = Lang.get("MapFormationInfoWindow_Info3", _data.FightValue);
        soliderNumText.text = Lang.get("MapFormationInfoWindow_Info4", _data.AllSoliderCount);
        weaponText.text = Lang.get("MapFormationInfoWindow_Info5", _data.GetWeaponCount());
        bearText.text = Lang.get("MapFormationInfoWindow_Info6", _data.GetBearLoad());

        // Built from StrategyIdList; like the own-formation case it needs at least two ids.
        RefreshStrategy(new List<long>(_data.StrategyIdList));

        for (int i = 0; i < formationItems.Count; i++)
        {
            int index = i;
            ItemPref item = formationItems[i];
            //最后一个为兵符
            if (index == 6)
            {
                ArmamentData data = _data.CurrentArmamentData;
                if (data != null)
                {
                    item.SetData(data, true);
                    string star = data.Star == 0 ? "" : "+" + data.Star.ToString();
                    item.ShowName(true, true, data.BaseData.name + star);
                }
                else
                {
                    item.SetData(null, true);
                    item.ShowName(true, false, Lang.get("QuickFormationQueuezEmptyArmant"));
                }
                item.ShowStar(false);
                item.ShowLevel(false);
                item.ShowSoldierType(false);
                item.ShowSlider(0f, false);
            }
            else
            {
                RoleSimpleData roleData = null;
                // RoleList is keyed by position index, so a missing key means an empty position
                // and roleData stays null.
                if (_data.RoleList.ContainsKey(index))
                {
                    roleData = _data.RoleList[index];
                }

                if (roleData != null)
                {
                    item.SetData(roleData);

                    item.GetComponentInChildren<ItemPrefBase>().SetData(roleData.baseConfig.quality, roleData.baseConfig.icon + "_Small");
                    item.ShowStar(true, 0);     //重新刷新显示星星
                    item.ShowSoldierType(true);
                    item.ShowLevel(true);
                    item.ShowTroops(false);

                    //从武将身上拿的星级就不用访问服务端了
                    int star = roleData.Star;
                    item.ShowStar(true, star, true, 7);

                    item.transform.Find("HPSlider/Text").GetComponent<Text>().text = roleData.CurrentSoldierCount + "/" + roleData.MaxSoldierCount;

                    // Unlike the own-formation overload, this one also writes the role's level
                    // into quality/Text.
                    item.transform.Find("quality/Text").GetComponent<Text>().text = roleData.Lv.ToString();

                    item.transform.Find("WeaponSlider/Text").GetComponent<Text>().text = roleData.CurrentEquipInfo.equip_count + "/" + roleData.MaxSoldierCount;
                    item.ShowSlider(roleData.CurrentSoldierCount * 1f / roleData.MaxSoldierCount, true);
                    item.ShowWeaponSlider(roleData.CurrentEquipInfo.equip_count * 1f / roleData.MaxSoldierCount, true);

                    //等级
                    item.ShowName(true, true, roleData.name);

                    //基础的话先不管,只显示进阶的阶数
                    string levelStr = roleData.Stage == 0 ? "" : "+" + roleData.Stage.ToString();
                    Text quality = item.transform.Find("nameBG/Text/Text").GetComponent<Text>();
                    quality.color = GameUtils.GetColorByQuality(roleData.Quality);
                    quality.text = levelStr;
                }
                else
                {
                    item.SetData(null, true);
                    item.ShowStar(false);
                    item.ShowLevel(false);
                    item.ShowTroops(false);
                    item.ShowSoldierType(false);
                    item.ShowSlider(0f, true);
                    item.ShowWeaponSlider(0f, true);
                    item.ShowName(true, true, Lang.get("QuickFormationQueuezEmpty3"));
                    item.transform.Find("nameBG/Text/Text").GetComponent<Text>().text = "";
                    item.transform.Find("WeaponSlider/Text").GetComponent<Text>().text = "";
                    item.transform.Find("HPSlider/Text").GetComponent<Text>().text = Lang.get("QuickFormationQueuezEmpty1");
                }
            }
        }
    }


    /// <summary>
    /// For each slot, looks up a StrategyConfig only for a non-zero id, then shows its icon or,
    /// when there is no config, the TextBG placeholder. _list must have at least as many entries as
    /// strategyItems.
    /// </summary>
    private void RefreshStrategy(List<long> _list)
    {
        for (int i = 0; i < strategyItems.Count; i++)
        {
            Transform item = strategyItems[i];
            long strategyId = _list[i];
            StrategyConfig strategyConfig = null;
            if (strategyId != 0)
            {
                strategyConfig = ConfigManager.Instance.GetConfigFromDic<StrategyConfig>(strategyId);
            }
            //有战法
            if (strategyConfig != null)
            {
                // TextBG is hidden while an icon is shown and shown with a null image, so each
                // slot shows exactly one of the two.
                item.Find("icon").GetComponent<AorRawImage>().LoadImage(strategyConfig.icon);
                item.Find("TextBG").gameObject.SetActive(false);
            }
            //没有战法
            else
            {
                item.Find("icon").GetComponent<AorRawImage>().LoadImage(null);
                item.Find("TextBG").gameObject.SetActive(true);
            }
        }
    }
    /// <summary>
    /// Only forwards to the base class; this panel registers no events of its own to remove.
    /// </summary>
    protected override void OnDestroy()
    {
        base.OnDestroy();
    }
}
