/*
 * Lazily created singleton that holds the ids of active fetter items and computes the stat bonuses
 * they give a hero. A hero's FetterConfig lists FetterItemConfig ids, and each item whose id is in
 * ActivedFetterSidList adds its attributes, with flat and percent sums split the same way as the
 * equipment model. Other helpers check whether a fetter's partner heroes appear in a list of
 * heroes and whether two heroes share a fetter. A one-shot flag set by SetShowEffectFlag lets the
 * next ShowEffect call spawn a UI effect once.
 */
using UnityEngine;
using YoukiaUnity.DataConfig;
using YoukiaCore;
using System;
using System.Collections.Generic;

/// <summary>
/// 羁绊数据，处理逻辑
/// </summary>
public class FetterModel : ModelBase
{
    /// <summary>
    /// Null until first access and again after Dispose.
    /// </summary>
    private static FetterModel _instance;
    public static  FetterModel Instance
    {
        get
        {
            if (FetterModel._instance == null)
            {
                FetterModel._instance = new FetterModel();
            }
            return FetterModel._instance;
        }
    }

    /// <summary>
    /// Ids of FetterItemConfig entries that count as active; IsFetterActived decides only by
    /// membership in this list.
    /// </summary>
    public List<long> ActivedFetterSidList = new List<long>();

    public FetterModel()
    {

    }

    /// <summary>
    /// One-shot gate for ShowEffect: SetShowEffectFlag sets it and the next ShowEffect call clears
    /// it.
    /// </summary>
    private bool m_canShowEffect = false;

    public void SetShowEffectFlag()
    {
        m_canShowEffect = true;
    }

    public void ShowEffect()
    {
        if (m_canShowEffect)
        {
            // The flag is cleared before spawning, so only one ShowEffect call acts per
            // SetShowEffectFlag. The effect is created under the UI stage only if the stage has no
            // direct child with that name, so repeated calls do not stack copies.
            m_canShowEffect = false;
            Transform parent = GameObject.Find("__AorUISystem/AorUICanvas#/AorUIStage#").transform;
            if (parent.Find("jibanjihuo_effect")==null)
            {
                GameUtils.ShowEffectWithCaller("Effect/Ui_effect/jibanjihuo_effect/jibanjihuo_effect", 2f, parent, this, delegate(GameObject effect)
                {

                });
            }
           
        }
    }

    /// <summary>
    /// 动态计算角色由于激活了羁绊而导致的属性加成
    /// </summary>
    /// <param name="attributeName"></param>
    /// <param name="roleData"></param>
    /// <returns></returns>
    public double AddAttributeValue(string attributeName, RoleData roleData)
    {
        double attributeValue = 0;
        // 2 for Crit and Tenacity, 1 otherwise, the same column choice as the equipment model's
        // flat methods.
        int offsetIndex=1;

        if (  attributeName.Equals( PropType.Crit.ToString()) ||
              attributeName.Equals(PropType.Tenacity.ToString()) )
        {
            offsetIndex = 2;
        }

        //获取当前角色的羁绊配置
        FetterConfig fetterConfig = ConfigManager.Instance.GetConfigFromDic<FetterConfig>(roleData.baseData.id);
        // Heroes without a FetterConfig get 0. Otherwise each active fetter item adds its
        // attribute, so bonuses from several active items stack.
        if(fetterConfig!=null)
        {
            for(int i=0;i<fetterConfig.fetterItemArray.Length;i++)
            {
                FetterItemConfig fetterItemConfig = ConfigManager.Instance.GetConfigFromDic<FetterItemConfig>(fetterConfig.fetterItemArray[i]);
               
                if (IsFetterActived(fetterItemConfig, roleData))
                {
                    attributeValue+=GameUtils.GetArrAttributeValue(fetterItemConfig.Attribute, attributeName,offsetIndex);
                }
            }
        }

        return attributeValue;
    }

    /// <summary>
    /// 羁绊属性加成（百分比口径）
    /// </summary>
    /// <param name="attributeName"></param>
    /// <param name="roleData"></param>
    /// <returns></returns>
    public double AddPercentAttributeValue(string attributeName, RoleData roleData)
    {
        double attributeValue = 0;

        // Crit and Tenacity return 0 here because AddAttributeValue already reads column 2 for
        // them.
        if (attributeName.Equals(PropType.Crit.ToString()) ||
              attributeName.Equals(PropType.Tenacity.ToString()))
        {
            return attributeValue;
        }

        //获取当前角色的羁绊配置
        FetterConfig fetterConfig = ConfigManager.Instance.GetConfigFromDic<FetterConfig>(roleData.baseData.id);
        if (fetterConfig != null)
        {
            for (int i = 0; i < fetterConfig.fetterItemArray.Length; i++)
            {
                FetterItemConfig fetterItemConfig = ConfigManager.Instance.GetConfigFromDic<FetterItemConfig>(fetterConfig.fetterItemArray[i]);

                if (IsFetterActived(fetterItemConfig, roleData))
                {
                    attributeValue += GameUtils.GetArrAttributeValue(fetterItemConfig.Attribute, attributeName,2);
                }
            }
        }

        return attributeValue;
    }

    /// <summary>
    /// 检查某个羁绊关系是否已经激活
    /// </summary>
    /// <param name="config"></param>
    /// <param name="roleData"></param>
    /// <returns></returns>
    public bool IsFetterActived(FetterItemConfig config, RoleData roleData)
    {
        // An item counts as active exactly when its id is in ActivedFetterSidList.
        return ActivedFetterSidList.Contains(config.id);
    }

    /// <summary>
    /// 检查某个羁绊是否与当前角色上阵（前提）
    /// </summary>
    /// <param name="config"></param>
    /// <param name="list"></param>
    /// <returns></returns>
    public bool CanFetterActiveIfInTheSameFormation(RoleData role, List<RoleData> list, FetterItemConfig config)
    {
        // Counts the fetter's partner heroes, excluding role itself, that appear in list by
        // baseConfig.id, and returns true once MinHeroCount are found. At least one partner must
        // be present even when MinHeroCount is 0 or less. Example: partners A, B and C with
        // MinHeroCount 2, and only A and C in the list, gives true.
        bool can = false;
        int okCounter = 0;
        for(int i=0;i<config.fetterHeroArray.Length;i++)
        {
            //排除自己，只会，只要找到与我自己相关的魂卡是否上阵
            if(config.fetterHeroArray[i]!=role.baseConfig.id)
            {
                //检查config.fetterHeroArray[i]是否在屋里
                if (list.Exists(delegate (RoleData v)
                {
                    return v.baseConfig.id == config.fetterHeroArray[i];
                }))
                {
                    okCounter++;
                    if (okCounter >= config.MinHeroCount)
                    {
                        can = true;
                        break;
                    }
                }
            }
                
        }
        return can;
    }

    /// <summary>
    /// 检查roleA是否与roleB有羁绊关系
    /// </summary>
    /// <param name="role"></param>
    /// <param name="target"></param>
    public bool HasFetterRelationship(RoleData role, RoleData target)
    {
        //如果是自身则返回false
        if(role.baseConfig.id.Equals(target.baseConfig.id))
        {
            return false;
        }

        //获取羁绊配置
        FetterConfig fetterConfig = ConfigManager.Instance.GetConfigFromDic<FetterConfig>(role.baseConfig.id);
        if (fetterConfig == null)
        {
            return false;
        }
       
        // Returns true as soon as any fetter item of role lists target's id. The check goes one
        // way, from role's config only, and ignores whether the item is active.
        for (int i = 0; i < fetterConfig.fetterItemArray.Length; i++)
        {
            //获取羁绊关系配置
            FetterItemConfig config = ConfigManager.Instance.GetConfigFromDic<FetterItemConfig>(fetterConfig.fetterItemArray[i]);
            for (int j = 0; j < config.fetterHeroArray.Length; j++)
            {
                //进行判断
                if(target.baseConfig.id.Equals(config.fetterHeroArray[j]))
                {
                    return true;
                }
            }
        }

        return false;
    }

    public List<FetterItemConfig> GetFetterItemConfigWithTarget(RoleData role, RoleData target)
    {
        // Same search as HasFetterRelationship, but it collects the matching items; an item that
        // lists the target twice is added twice.
        List<FetterItemConfig> list = new List<FetterItemConfig>();

        //如果是自身则返回空列表
        if (role.baseConfig.id.Equals(target.baseConfig.id))
        {
            return list;
        }

        //获取羁绊配置
        FetterConfig fetterConfig = ConfigManager.Instance.GetConfigFromDic<FetterConfig>(role.baseConfig.id);
        if (fetterConfig == null)
        {
            return list;
        }

        for (int i = 0; i < fetterConfig.fetterItemArray.Length; i++)
        {
            //获取羁绊关系配置
            FetterItemConfig config = ConfigManager.Instance.GetConfigFromDic<FetterItemConfig>(fetterConfig.fetterItemArray[i]);
            for (int j = 0; j < config.fetterHeroArray.Length; j++)
            {
                //进行判断
                if (target.baseConfig.id.Equals(config.fetterHeroArray[j]))
                {
                    list.Add(config);
                }
            }
        }

        return list;
    }

    /// <summary>
    /// Runs the base Dispose, then clears the active fetter ids and drops the singleton.
    /// </summary>
    public override void Dispose()
    {
        base.Dispose();
        ActivedFetterSidList.Clear();
        _instance = null;
    }
}
