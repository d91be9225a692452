/*
 * Lazily created singleton that indexes ResourceCost configs by id when it is constructed, so Init
 * has nothing left to do. GetResourceCost turns one tier of a config's colon-separated cost
 * strings into a jagged long array. CheckResouceIsEnough and RemoveItemDataForConfig pass that
 * array to BagManager, either to test stock or to take the items out.
 */
using System;
using System.Collections.Generic;
using YoukiaCore;
using YoukiaUnity.App;

public class ResourceCostModel
{
    private static ResourceCostModel m_instance;
    private Dictionary<long, ResourceCost> m_BaseDataDic;

    public static ResourceCostModel Instance
    {
        get
        {
            if (m_instance == null)
            {
                m_instance = new ResourceCostModel();
            }
            return m_instance;
        }
    }

    public Dictionary<long, ResourceCost> BaseDataDic
    {
        get { return m_BaseDataDic; }
    }
    public ResourceCostModel()
    {
        m_BaseDataDic = new Dictionary<long, ResourceCost>();

        List<ResourceCost> list = new List<ResourceCost>(ConfigManager.Instance.GetConfigDic<ResourceCost>());
        for (int i = 0; i < list.Count; i++)
        {
            m_BaseDataDic[list[i].id] = list[i];
        }
    }

    public void Init()
    {

    }

    public long[][] GetResourceCost(long sid,int _Index)
    {
        if (m_BaseDataDic.ContainsKey(sid))
        {
            // Indexes past the end are clamped to the last tier. With 3 tiers, index 5 reads tier
            // 2.
            if (_Index >= m_BaseDataDic[sid].ResourceS.Length)
            {
                _Index = m_BaseDataDic[sid].ResourceS.Length - 1;
            }

            string[] costArray = m_BaseDataDic[sid].ResourceS[_Index];

            long[][] result = new long[costArray.Length][];
            string[][] strResult = new string[costArray.Length][];
            for (int i = 0; i < costArray.Length; i++)
            {
                // Each cost string is split on ':' and each part is parsed to long: "1:1001:5"
                // becomes {1, 1001, 5}. A tier with no strings gives an empty array.
                strResult[i] = costArray[i].Split(':');
                result[i] = new long[strResult[i].Length];
                for (int j = 0; j < strResult[i].Length; j++)
                {
                    result[i][j] = GameUtils.Str2Long(strResult[i][j]);
                }
            }
            return result;
        }        
        // Unknown sid gives null, which both callers check for.
        return null;
    }

    public bool CheckResouceIsEnough(long sid, int _Index)
    {
        // A missing config logs a warning and returns false without showing the player any tip.
        long[][] resourceCost = Instance.GetResourceCost(sid, _Index);
        if (resourceCost == null)
        {
            YoukiaCore.Log.Warning(new string[] { "The resouce cost config is not Exist,  sid: " + sid });
            return false;
        }

        if (!BagManager.Inst.CheckItemCountEnough(resourceCost, false, 1))
        {
            // Shows the localized Technology_Tip2 float message when the bag cannot cover the
            // cost.
            PopViewManager.Instance.ShowFloatView(Lang.get("Technology_Tip2"), 0.5f, 0f, false);
            return false;
        }

        return true;
    }

    public void RemoveItemDataForConfig(long sid, int _Index)
    {
        // Does nothing for an unknown sid. It does not check stock itself, so CheckResouceIsEnough
        // is the call that tests it.
        long[][] resourceCost = GetResourceCost(sid, _Index);
        if (resourceCost == null)
        {
            return;
        }
        List<ItemData> itemList = BagManager.Inst.GetItemListForConfig(resourceCost, 1);
        BagManager.Inst.RemoveItemData<ItemData>(itemList, true);
    }
}
