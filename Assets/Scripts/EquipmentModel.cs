/*
 * Lazily created singleton that turns equipment, treasure and mount configuration into numbers and
 * display strings for heroes. Treasure wear state is a list of RoleData entries: PutOnTreasure
 * adds them, PutOffTreasure removes them, and HasWorn searches them by treasure sid. The
 * attribute-sum methods read a hero's EquipList rows and TreasureData and look up EquipConfig,
 * EquipStrengthConfig and EquipResponseConfig through ConfigManager. They add base, per-level
 * strengthen and set-response bonuses, with separate methods for the flat and percent sums. The
 * Get...Attr methods build name/value pairs for the UI, optionally wrapped in rich-text color
 * tags, and Dispose empties the wear list and drops the singleton so the next Instance access
 * builds a new one.
 */
using UnityEngine;
using YoukiaUnity.DataConfig;
using System;
using System.Collections.Generic;
using YoukiaCore;


public class EquipmentModel : ModelBase
{
    /// <summary>
    /// Backing field for Instance; null until the first access and again after Dispose.
    /// </summary>
    private static EquipmentModel _instance;
    public static EquipmentModel Instance
    {
        get
        {
            // Created on first access, and created again after Dispose has set the field back to
            // null.
            if (EquipmentModel._instance == null)
            {
                EquipmentModel._instance = new EquipmentModel();
            }
            return EquipmentModel._instance;
        }
    }

    /// <summary>
    /// 当前已穿戴宝物的英雄数据列表
    /// </summary>
    private List<RoleData> m_wearTreasureRoleDataList = new List<RoleData>();

    public EquipmentModel()
    {

    }

    /// <summary>
    /// Registers a hero only when its TreasureData is set, so every entry has TreasureData at the
    /// time it is added. Calling this twice for the same hero adds a duplicate entry, and
    /// PutOffTreasure removes one copy per call.
    /// </summary>
    public void PutOnTreasure(RoleData roleData)
    {
        if (roleData.TreasureData != null)
        {
            m_wearTreasureRoleDataList.Add(roleData);
        }
    }

    /// <summary>
    /// List&lt;T&gt;.Remove drops only the first matching entry and does nothing if the hero was
    /// never registered.
    /// </summary>
    public void PutOffTreasure(RoleData roleData)
    {
        m_wearTreasureRoleDataList.Remove(roleData);
    }

    /// <summary>
    /// 查看当前宝物是否已经被穿戴
    /// </summary>
    /// <param name="treasureData"></param>
    /// <returns></returns>
    public RoleData HasWorn(EquipData treasureData)
    {
        // Linear scan comparing treasure sid that returns the first registered hero whose worn
        // treasure matches; null means no registered hero wears it. Count is read once before the
        // loop.
        for (int i = 0, count = m_wearTreasureRoleDataList.Count; i < count; i++)
        {
            if (m_wearTreasureRoleDataList[i].TreasureData.sid == treasureData.sid)
            {
                return m_wearTreasureRoleDataList[i];
            }
        }

        return null;
    }

    /// <summary>
    /// 动态计算装备对某属性的加成
    /// </summary>
    /// <param name="attributeName"></param>
    /// <returns></returns>
    public double AddBaseAttributeValueByEquipment(string attributeName, RoleData roleData)
    {
        double attributeValue = 0;
        // Column index passed to GetArrAttributeValue: 2 for Crit and Tenacity, 1 for every other
        // attribute.
        int offsetIndex=1;
        if (  attributeName.Equals( PropType.Crit.ToString()) ||
              attributeName.Equals(PropType.Tenacity.ToString()) )
        {
             offsetIndex = 2;
        }

        //循环叠加装备本身加的属性值
        for (int index=0; index != roleData.EquipList.Count;++index)
        {
            // Each EquipList row supplies the config id in [0], used for both EquipConfig and
            // EquipStrengthConfig, and the strengthen level in [2], which multiplies the per-level
            // growth below.
            EquipConfig config = ConfigManager.Instance.GetConfigFromDic<EquipConfig>(roleData.EquipList[index][0]);
            attributeValue+= GameUtils.GetArrAttributeValue(config.Attribute, attributeName,offsetIndex);
            //强化对装备属性的加成
            EquipStrengthConfig Sconfig = ConfigManager.Instance.GetConfigFromDic<EquipStrengthConfig>(roleData.EquipList[index][0]);
            // Only the first strengthen row counts, and its attribute name must match exactly.
            // Example: a row whose per-level value parses to 12, on an item at level 5, adds 60.
            if (attributeName.Equals(Sconfig.Attribute[0][0]))
            {
                //加上装备的强化属性的值 (等级*每级的属性成长值)
                attributeValue += GameUtils.GetValue(Sconfig.Attribute[0][1])*roleData.EquipList[index][2];
            }
        }
        // Set-response bonuses apply only with two or more items in EquipList. Every
        // EquipResponseConfig whose NeedCount is reached by GetNumByStrength for its StrengthLv
        // adds its attribute, so several reached tiers stack.
        if(roleData.EquipList.Count>1)
        {
            EquipResponseConfig[] responseConfigList = ConfigManager.Instance.GetConfigDic<EquipResponseConfig>();
            for (int i = 0; i < responseConfigList.Length; i++)
            {
                if (roleData.GetNumByStrength(responseConfigList[i].StrengthLv) >= responseConfigList[i].NeedCount)
                {
                    EquipResponseConfig config = responseConfigList[i];
                    attributeValue += GameUtils.GetArrAttributeValue(config.Attribute, attributeName,offsetIndex);
                }
            }
        }

        return attributeValue;

    }

    /// <summary>
    /// 计算宝物带来的加成，并参与各种属性的参数运算
    /// </summary>
    /// <param name="attributeName"></param>
    /// <param name="roleData"></param>
    /// <returns></returns>
    public double AddBaseAttributeValueByTreasure(string attributeName, RoleData roleData)
    {
        double attributeValue = 0;


        // Returns 0 unless the hero is wearing a treasure.
        if (roleData.IsWearingTreasure)
        {

            // Same column choice as the equipment path: 2 for Crit and Tenacity, otherwise 1.
            int offsetIndex = 1;
            if (attributeName.Equals(PropType.Crit.ToString()) ||
                  attributeName.Equals(PropType.Tenacity.ToString()))
            {
                offsetIndex = 2;
            }

            //宝物自身带来的属性加成
            attributeValue = GameUtils.GetTreasureArrAttribureValue(roleData.TreasureData, attributeName,offsetIndex);
            //强化对属宝物性的加成
            EquipStrengthConfig config = ConfigManager.Instance.GetConfigFromDic<EquipStrengthConfig>(roleData.TreasureData.sid);
            // A treasure's strengthen config can list several attributes. The first row whose name
            // matches is multiplied by TreasureData.intersify and the loop stops, so any later row
            // with the same name is ignored.
            for (int i = 0; i < config.Attribute.Length; i++)
            {
                if (attributeName.Equals(config.Attribute[i][0]))
                {
                    //加上宝物的强化属性的值 (等级*每级属性的成长值)
                    attributeValue += GameUtils.GetValue(config.Attribute[i][1]) * roleData.TreasureData.intersify;
                    break;
                }
            }
        }

        return attributeValue;
    }

    /// <summary>
    /// 计算百分比口径的属性值
    /// </summary>
    /// <param name="attributeName"></param>
    /// <param name="roleData"></param>
    /// <returns></returns>
    public double AddPercentAttributeValue(string attributeName, RoleData roleData)
    {
        double attributeValue = 0;

        // Crit and Tenacity return 0 here at once, because the flat methods already read column 2
        // for these two attributes.
        if (attributeName.Equals(PropType.Crit.ToString()) ||
              attributeName.Equals(PropType.Tenacity.ToString()))
        {
            return attributeValue;
        }


        //计算宝物本身的属性
        if(roleData.IsWearingTreasure)
        {
            //宝物自身带来的属性加成
            attributeValue = GameUtils.GetTreasureArrAttribureValue(roleData.TreasureData, attributeName,2);
             //强化对宝物性的加成
            EquipStrengthConfig config = ConfigManager.Instance.GetConfigFromDic<EquipStrengthConfig>(roleData.TreasureData.sid);
            // Same first-match rule as the flat treasure path, but the per-level value goes
            // through GetPercentValue instead of GetValue.
            for (int i = 0; i < config.Attribute.Length; i++)
            {
                if(attributeName.Equals(config.Attribute[i][0]))
                {
                    //加上宝物的强化属性的值 (等级*每级属性的成长值)
                    attributeValue += GameUtils.GetPercentValue(config.Attribute[i][1]) * roleData.TreasureData.intersify;
                    break;
                }
            }
        }


        //循环叠加装备本身属性
        for (int index = 0; index != roleData.EquipList.Count; ++index)
        {
            // Equipment rows use the same row layout as the flat method, but column 2 is read for
            // every attribute.
            EquipConfig config = ConfigManager.Instance.GetConfigFromDic<EquipConfig>(roleData.EquipList[index][0]);
            attributeValue += GameUtils.GetArrAttributeValue(config.Attribute, attributeName,2);
            //强化对装备属性的加成
            EquipStrengthConfig Sconfig = ConfigManager.Instance.GetConfigFromDic<EquipStrengthConfig>(roleData.EquipList[index][0]);
            // Percent strengthen bonus from the first strengthen row only, scaled by the item's
            // level in EquipList[index][2].
            if (attributeName.Equals(Sconfig.Attribute[0][0]))
            {
                //加上装备的强化属性的值 (等级*每级属性的成长值)
                attributeValue += GameUtils.GetPercentValue(Sconfig.Attribute[0][1]) * roleData.EquipList[index][2];
            }
        }

        //响应对属性的加成（百分比口径）
        if (roleData.EquipList.Count > 1)
        {
            // Same response-tier test as the flat method, but column 2 is read from each reached
            // tier.
            EquipResponseConfig[] responseConfigList = ConfigManager.Instance.GetConfigDic<EquipResponseConfig>();
            for (int i = 0; i < responseConfigList.Length; i++)
            {
                if (roleData.GetNumByStrength(responseConfigList[i].StrengthLv) >= responseConfigList[i].NeedCount)
                {
                    EquipResponseConfig config = responseConfigList[i];
                    attributeValue += GameUtils.GetArrAttributeValue(config.Attribute, attributeName,2);
                }
            }
        }

        return attributeValue;
    }

    public List<KeyValuePair<string, string>> GetMountOriginAttr(MountData data,bool showColor=true,bool _IsRangeAttr=false)
    {
        // A null mount gives an empty list. Otherwise there are always two entries, attack speed
        // then move speed, each taken from a numeric config field that is turned into a string and
        // parsed back with GetValue.
        List<KeyValuePair<string, string>> list = new List<KeyValuePair<string, string>>();
        if (data == null)
            return list;

        MountConfig config = ConfigManager.Instance.GetConfigFromDic<MountConfig>(data.baseData.id);

        double offset = 0;

        offset = GameUtils.GetValue(config.originalAttackSpeed.ToString());
        // With showColor the value gets a + prefix inside a rich-text color tag; without it the
        // plain number is used.
        list.Add(new KeyValuePair<string, string>(PropType.AttackSpeed.ToString(),
            !showColor? offset.ToString():string.Format("<color=#7fb05e>+{0}</color>", offset)));

        offset = GameUtils.GetValue(config.originalMoveSpeed.ToString());
        list.Add(new KeyValuePair<string, string>(PropType.MoveSpeed.ToString(),
            !showColor? offset.ToString():string.Format("<color=#7fb05e>+{0}</color>", offset)));

        return list;
    }

    public List<KeyValuePair<string, string>> GetMountEquipOriginAttr(MountEquipData data,bool showColor=true,bool _IsRangeAttr=false)
    {
        List<KeyValuePair<string, string>> list = new List<KeyValuePair<string, string>>();
        if (data == null)
            return list;

        string strengthAttrName = "";

        MountEquipConfig config = ConfigManager.Instance.GetConfigFromDic<MountEquipConfig>(data.baseData.id);

        // Adds one entry per config attribute row, except rows whose name equals strengthAttrName.
        for (int i = 0; i < config.Attribute.Length; i++)
        {
            if(config.Attribute[i][0]==strengthAttrName)
            {
                //跳过强化属性
                continue;
            }

            double offset = GameUtils.GetValue(config.Attribute[i][1]);
            list.Add(new KeyValuePair<string, string>(config.Attribute[i][0],
                !showColor? offset.ToString():string.Format("<color=#7fb05e>+{0}</color>", offset)));
        }

        return list;
    }

    public List<KeyValuePair<string, string>> GetMountEquipIntensifyAttr(MountEquipData data, int lv)
    {
        // Returns a single entry: the name of the first strengthen attribute, paired with its base
        // value plus the per-level value times lv, formatted to one decimal.
        List<KeyValuePair<string, string>> list = new List<KeyValuePair<string, string>>();

        MountEquipStrengthConfig SConfig = ConfigManager.Instance.GetConfigFromDic<MountEquipStrengthConfig>(data.baseData.id);
        string attrName = SConfig.Attribute[0][0];
        double addValue = GameUtils.GetValue(SConfig.Attribute[0][1]) * lv;
        double offset = 0;
        MountEquipConfig config = ConfigManager.Instance.GetConfigFromDic<MountEquipConfig>(data.baseData.id);
        // Takes the base from the config row with the same name. If several rows match the last
        // one wins, and if none match the base stays 0. Example: base 30, per-level 2.5 and lv 4
        // give "40.0".
        for (int i = 0; i < config.Attribute.Length; i++)
        {
            if (config.Attribute[i][0] == attrName)
            {
                offset = GameUtils.GetValue(config.Attribute[i][1]);
            }
        }

        list.Add(new KeyValuePair<string, string>(attrName, (offset + addValue).ToString("f1")));

        return list;
    }

    public List<KeyValuePair<string, string>> GetOriginAttr(EquipData data, bool showColor=true, bool _IsRangeAttr=false)
    {
        List<KeyValuePair<string, string>> list = new List<KeyValuePair<string, string>>();
        if (data == null)
            return list;

        // Treasures branch off to their own formatting: the min～max range when _IsRangeAttr is
        // set, otherwise the item's rolled values.
        if(data.baseConfig.bagType==(int)ItemBagType.treasure)
        {
            if(_IsRangeAttr)
            {
                return GetTreasureOriginRangeAttr(data, showColor);
            }
            else
            {
                return GetTreasureOriginAttr(data, showColor);
            }
           
        }


        // The attribute that strengthening raises is left out of this base list, and
        // GetIntensifyAttr reports it with its base value included. If no strengthen config is
        // found, an error is logged and the empty name is kept.
        string strengthAttrName = "";

        EquipStrengthConfig SConfig = ConfigManager.Instance.GetConfigFromDic<EquipStrengthConfig>(data.baseData.id);
        if (SConfig != null)
        {
            strengthAttrName = SConfig.Attribute[0][0];
        }
        else
        {
            Log.Error("The Equip StrentghConfig cann't find, ths sid is :" + data.sid);
        }
        EquipConfig config = ConfigManager.Instance.GetConfigFromDic<EquipConfig>(data.baseData.id);

        for (int i = 0; i < config.Attribute.Length; i++)
        {
            if( config.Attribute[i][0]==strengthAttrName)
            {
                //跳过强化属性
                continue;
            }

            // Values are parsed with GetValue and shown unscaled, with a + prefix inside the color
            // tag when showColor is set.
            double offset = GameUtils.GetValue(config.Attribute[i][1]);
            list.Add(new KeyValuePair<string, string>(config.Attribute[i][0],
                !showColor? offset.ToString():string.Format("<color=#7fb05e>+{0}</color>", offset)));
        }

        return list;
    }
    public List<KeyValuePair<string, string>> GetTreasureOriginRangeAttr(EquipData data,  bool showColor=true)
    {
        // Shows each treasure attribute as min～max. The minimum is the config value and the
        // maximum adds the OffsetAttribute row at the same index, so OffsetAttribute needs at
        // least as many rows as Attribute.
        List<KeyValuePair<string, string>> list = new List<KeyValuePair<string, string>>();

        EquipConfig config = ConfigManager.Instance.GetConfigFromDic<EquipConfig>(data.baseData.id);

        for (int i = 0; i < config.Attribute.Length; i++)
        {
            double value1 =  GameUtils.GetValue(config.Attribute[i][1]);
            double value2 =  GameUtils.GetValue(config.OffsetAttribute[i][1]);

            string append = "";
            string stringFormat = "";
            double scale = 1;
            // A config string containing "%%" marks a percentage: both ends are multiplied by 100,
            // shown with one decimal and a % suffix, while other rows use the default ToString
            // format. Example: parsed 0.05 with offset 0.03 gives "5.0%～8.0%".
            if(config.Attribute[i][1].Contains("%%"))
            {
                append = "%";
                stringFormat = "f1";
                scale = 100;
            }
            
            list.Add(new KeyValuePair<string, string>(config.Attribute[i][0],
                !showColor? string.Format("{0}～{1}", (value1*scale).ToString(stringFormat)+append, ((value1+value2)*scale).ToString(stringFormat)+append) :
                string.Format("<color=#7fb05e>{0}～{1}</color>", (value1 * scale).ToString(stringFormat) + append, ((value1 + value2) * scale).ToString(stringFormat) + append)));
        }

        return list;
    }

    public List<KeyValuePair<string, string>> GetTreasureOriginAttr(EquipData data, bool showColor = true)
    {
        // Shows each treasure attribute's rolled value: the config base plus this item's
        // TreasureOriginAttrOffset at the same index, which needs at least as many entries as
        // Attribute.
        List<KeyValuePair<string, string>> list = new List<KeyValuePair<string, string>>();

        EquipConfig config = ConfigManager.Instance.GetConfigFromDic<EquipConfig>(data.baseData.id);

        for (int i = 0; i < config.Attribute.Length; i++)
        {
            double value = GameUtils.GetValue(config.Attribute[i][1]) + GameUtils.GetValue(data.TreasureOriginAttrOffset[i]);

            string append = "";
            double scale = 1;
            // Percent rows, marked by "%%" in the config string, are scaled by 100 and suffixed
            // with %. Every value here is shown with one decimal, unlike the range view. Example:
            // 0.1 plus 0.02 shows as "12.0%".
            if (config.Attribute[i][1].Contains("%%"))
            {
                append = "%";
                scale = 100;
            }

            list.Add(new KeyValuePair<string, string>(config.Attribute[i][0],
                !showColor? ((value * scale).ToString("f1") + append): string.Format("<color=#7fb05e>+{0}</color>", ((value * scale).ToString("f1") + append))));
        }

        return list;
    }

    public List<KeyValuePair<string, string>> GetIntensifyAttrByLv(EquipData data, int lv, bool showMaxLevel = false,bool bShowOriginValue=false)
    {
        // The first entry is always the level row keyed "HeroView_EquipLv": either the colored lv
        // over CanStrengthMax, or lv alone.
        List<KeyValuePair<string, string>> list = new List<KeyValuePair<string, string>>();

        if (showMaxLevel)
            list.Insert(0, new KeyValuePair<string, string>("HeroView_EquipLv", string.Format("<color=#7fb05e>{0}</color>/{1}", lv, data.CanStrengthMax)));
        else
            list.Insert(0, new KeyValuePair<string, string>("HeroView_EquipLv", lv.ToString()));

        // Only the first strengthen row is used, and addValue is its per-level value times lv.
        EquipStrengthConfig SConfig = ConfigManager.Instance.GetConfigFromDic<EquipStrengthConfig>(data.baseData.id);

        string attrName = SConfig.Attribute[0][0];
        double addValue =GameUtils.GetValue(SConfig.Attribute[0][1]) * lv;
        double offset = 0;

        // The base value is looked up only on request, and for treasures the rolled offset at the
        // same index is added. If the base stays 0, either because it was not requested or because
        // no row matches, only the colored +addValue is shown. Example: base 20 and addValue 15
        // show "20.0" followed by a colored "+15.0".
        if(bShowOriginValue)
        {
            EquipConfig config = ConfigManager.Instance.GetConfigFromDic<EquipConfig>(data.baseData.id);

            for (int i = 0; i < config.Attribute.Length; i++)
            {
                if (config.Attribute[i][0] == attrName)
                {
                    offset = GameUtils.GetValue(config.Attribute[i][1]);

                    if(data.baseConfig.bagType==(int)ItemBagType.treasure)
                    {
                        offset += GameUtils.GetValue(data.TreasureOriginAttrOffset[i]);
                    }
                }
            }
        }
       
        if(offset!=0)
        {
            list.Add(new KeyValuePair<string, string>(attrName, string.Format("{0}<color=#7fb05e>+{1}</color>", offset.ToString("f1"),addValue.ToString("f1"))));
        }
        else
        {
            list.Add(new KeyValuePair<string, string>(attrName, string.Format("<color=#7fb05e>+{0}</color>", addValue.ToString("f1"))));
        }

        return list;
    }

    /// <summary>
    /// 宝物强化属性，结算基准值等级的强化值
    /// </summary>
    /// <param name="data"></param>
    /// <param name="lv"></param>
    /// <returns></returns>
    public List<KeyValuePair<string, string>> GetIntensifyAttr(EquipData data, int lv)
    {
        // Treasures get one entry per attribute from GetTreasureIntensifyAttr; any other item gets
        // a single entry for the first strengthen attribute.
        if(data.baseConfig.bagType==(int)ItemBagType.treasure)
        {
            return GetTreasureIntensifyAttr(data, lv);
        }

        List<KeyValuePair<string, string>> list = new List<KeyValuePair<string, string>>();

        EquipStrengthConfig SConfig = ConfigManager.Instance.GetConfigFromDic<EquipStrengthConfig>(data.baseData.id);

        string attrName = SConfig.Attribute[0][0];
        double addValue = GameUtils.GetValue(SConfig.Attribute[0][1]) * lv;
        double offset = 0;

        EquipConfig config = ConfigManager.Instance.GetConfigFromDic<EquipConfig>(data.baseData.id);

        for (int i = 0; i < config.Attribute.Length; i++)
        {
            if (config.Attribute[i][0] == attrName)
            {
                offset = GameUtils.GetValue(config.Attribute[i][1]);

                if(data.baseConfig.bagType==(int)ItemBagType.treasure)
                {
                    offset += GameUtils.GetValue(data.TreasureOriginAttrOffset[i]);
                }
            }
        }

        // Base plus level bonus as one uncolored number with one decimal. Example: base 20 and 3
        // per level at lv 5 give "35.0".
        list.Add(new KeyValuePair<string, string>(attrName, (offset + addValue).ToString("f1")));

        return list;
    }

    public List<KeyValuePair<string,string>> GetTreasureIntensifyAttr(EquipData data,int lv)
    {
        // Pairs config attribute row i with strengthen row i by index, so both arrays must be in
        // the same order and the strengthen config needs at least as many rows. The displayed name
        // comes from the strengthen row.
        List<KeyValuePair<string, string>> list = new List<KeyValuePair<string, string>>();

        EquipConfig config = ConfigManager.Instance.GetConfigFromDic<EquipConfig>(data.baseData.id);

        for (int i = 0; i < config.Attribute.Length; i++)
        {
            double baseValue = GameUtils.GetValue(config.Attribute[i][1]);
            if(data.baseConfig.bagType==(int)ItemBagType.treasure)
            {
                baseValue+=GameUtils.GetValue(data.TreasureOriginAttrOffset[i]);
            }

            EquipStrengthConfig SConfig = ConfigManager.Instance.GetConfigFromDic<EquipStrengthConfig>(data.baseData.id);

            string attrName = SConfig.Attribute[i][0];
            double addValue = GameUtils.GetValue(SConfig.Attribute[i][1]) * lv;

            string append = "";
            double scale = 1;
            // The percent check reads the EquipConfig string, and the sum of base, rolled offset
            // and lv times the per-level value is scaled as a whole. Example: base 0.1, offset
            // 0.02 and 0.01 per level at lv 3 show "15.0%".
            if (config.Attribute[i][1].Contains("%%"))
            {
                append = "%";
                scale = 100;
            }

            list.Add(new KeyValuePair<string, string>(attrName, ((baseValue + addValue)*scale).ToString("f1") + append));
           
        }

        return list;
    }

    public string  GetIntensifyValueByLevel(EquipData data, int lv)
    {
        // Builds one rich-text line for the first strengthen attribute: the attribute's icon
        // string, then its name from Lang.get, then + lv times the per-level value in color, using
        // default number formatting.
        EquipStrengthConfig SConfig = ConfigManager.Instance.GetConfigFromDic<EquipStrengthConfig>(data.baseData.id);

        string attrName = SConfig.Attribute[0][0];
        double addValue =GameUtils.GetValue(SConfig.Attribute[0][1]) * lv;

        string info = BriefTextPicHandler.GetPicString(GameUtils.GetRoleAttributePicPath(attrName))
             + string.Format("{0}<color=#7fb05e>+{1}</color>", Lang.get(attrName), addValue);

        return info;
    }


    public List<string> GetTreasureIntensifyValueByLevel(EquipData data, int lv)
    {
        EquipStrengthConfig SConfig = ConfigManager.Instance.GetConfigFromDic<EquipStrengthConfig>(data.baseData.id);

        List<string> list = new List<string>();

        // One line per strengthen row. A single "%" in the strengthen string marks a percent here,
        // and such values are multiplied by 100 with one decimal; for example 0.02 per level at lv
        // 5 shows +10.0%. Other values keep default formatting.
        for (int i = 0; i < SConfig.Attribute.Length; i++)
        {
            string attrName = SConfig.Attribute[i][0];
            bool IsPerType = SConfig.Attribute[i][1].Contains("%");
            double addValue =GameUtils.GetValue(SConfig.Attribute[i][1]) * lv;

            string addValueStr = IsPerType ? (addValue * 100).ToString("f1") + "%" : addValue.ToString() ;

            list.Add( BriefTextPicHandler.GetPicString(GameUtils.GetRoleAttributePicPath(attrName))
             + string.Format("{0}<color=#7fb05e>+{1}</color>", Lang.get(attrName), addValueStr));
        }

        return list;
    }

    /// <summary>
    /// Both overloads open the same EquipTipView window, passing either an owned item's data or a
    /// bare config as its argument.
    /// </summary>
    public void OpenEquipTipView(EquipData data)
    {
        ShowWindowManager.Instance.OpenUI(Def.eWindowType.EquipTipView, data);

    }

    public void OpenEquipTipView(EquipConfig data)
    {
        ShowWindowManager.Instance.OpenUI(Def.eWindowType.EquipTipView, data);

    }

    /// <summary>
    /// Empties the wear registry and drops the singleton; references to the old instance held
    /// elsewhere still point at the emptied object.
    /// </summary>
    public void Dispose()
    {
        m_wearTreasureRoleDataList.Clear();
        _instance = null;
    }
}
