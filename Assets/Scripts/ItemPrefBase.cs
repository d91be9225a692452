/*
 * Drives a reusable item or role slot made of quality border images, an icon and an optional
 * placeholder. LoadPref creates the slot from a pooled prefab and sets Itemtype. SetData then
 * loads the border sprites for a quality and the icon from a path. OnAwake finds the child
 * widgets, and SetData repeats that lookup while m_icon is unset.
 */
using System.Collections.Generic;
using YoukiaUnity.App;
using UnityEngine;
using YoukiaUnity.GUI.AorUI.Core;
using YoukiaCore;

public class ItemPrefBase : MonoSwitch
{
    Transform qualityBg;
    /// <summary>
    /// Every child of qualityBG; each child's own name is the suffix of its sprite.
    /// </summary>
    List<AorImage> qualitySides;
    public AorRawImage m_icon;
    /// <summary>
    /// Placeholder for an empty prop slot; null when the prefab has none.
    /// </summary>
    Transform nullicon;
    public ItemBaseType Itemtype;
    const string commonPath = "Ui/QualityAtlas/QualityAtlas_RGB";
    public enum ItemBaseType
    {
        prop,
        role
    }

    public override void OnAwake()
    {
        qualityBg = transform.Find("qualityBG");
        qualitySides = new List<AorImage>();
        if (qualityBg != null)
            for (int i = 0; i < qualityBg.childCount; i++)
                qualitySides.Add(qualityBg.GetChild(i).GetComponent<AorImage>());
        // There are three layouts. With no "icon" child, "rowIcon" holds the image and there is no
        // placeholder. An "icon" with an AorRawImage uses "nullIcon" as its placeholder. An "icon"
        // without one serves as the placeholder itself, while "rowIcon" holds the image.
        var icon = transform.Find("icon");
        if (null == icon)
        {
            m_icon = transform.Find("rowIcon").GetComponent<AorRawImage>();
            nullicon = null;
        }
        else
        {
            m_icon = icon.GetComponent<AorRawImage>();
            if (m_icon == null)
            {
                m_icon = transform.Find("rowIcon").GetComponent<AorRawImage>();
                nullicon = icon;
            }
            else
            {
                nullicon = transform.Find("nullIcon");
            }
        }

    }
    /// <summary>
    /// 设置装备数据(如果icon地址为空可以直接调用,不填即为空的头像)
    /// </summary>
    /// <param name="quality">质量</param>
    /// <param name="showIconPath">overrideIcon</param>
    public void SetData(int quality, string showIconPath = null, CallBack _CallBack = null)
    {
        SetQuality(quality);
        // Same lookup as OnAwake, for when m_icon is not resolved yet.
        if (m_icon == null)
        {
            var icon = transform.Find("icon");
            if (null == icon)
            {
                m_icon = transform.Find("rowIcon").GetComponent<AorRawImage>();
                nullicon = null;
            }
            else
            {
                m_icon = icon.GetComponent<AorRawImage>();
                if (m_icon == null)
                {
                    m_icon = transform.Find("rowIcon").GetComponent<AorRawImage>();
                    nullicon = icon;
                }
                else
                {
                    nullicon = transform.Find("nullIcon");
                }
            }
        }

        m_icon.LoadImage(showIconPath, (_Image) =>
        {
            // _CallBack runs from the image-load callback, not when SetData returns.
            if (_CallBack != null) _CallBack();
        });
        if (Itemtype == ItemBaseType.prop && nullicon != null)
        {
            // The placeholder shows only for quality 0 with no icon path, that is, an empty prop
            // slot.
            nullicon.gameObject.SetActive(quality == 0 && string.IsNullOrEmpty(showIconPath));
            nullicon.transform.localPosition = new Vector3(-0.25f, 0.5f, 0f);
        }
    }

    public void SetItemGray(bool gray)
    {
        // Relies on OnAwake having built qualitySides.
        int length = qualitySides.Count;
        for (int i = 0; i < length; ++i)
        {
            qualitySides[i].SetGray(gray);
        }
        m_icon.SetGray(gray);
    }
    public void SetQuality(int quality)
    {
        for (int i = 0; i < qualitySides.Count; i++)
        {
            string bgName = "";
            switch (Itemtype)
            {
                case ItemBaseType.prop:
                    bgName = GetPropItemBgName(quality);
                    break;
                case ItemBaseType.role:
                    bgName = GetRoleItemBgName(quality);
                    break;
                default:
                    break;
            }
            // The sprite name is the quality prefix plus the border child's name. A prop at
            // quality 2 with a child named Left loads ItemPref_Blue_Left from the quality atlas.
            bgName += qualitySides[i].name;
            qualitySides[i].LoadImage(commonPath, bgName);
        }
    }
    /// <summary>
    /// 加载基础的装备Pref
    /// </summary>
    /// <param name="type">武将/道具的Item</param>
    public static void LoadPref(ItemBaseType type, Transform parent, System.Action<GameObject> action)
    {
        string path = GetItemBasePath(type);
        AorUIAssetLoader.LoadPrefabFromPool(path, (go) =>
        {
            // A null parent drops the pooled object instead of attaching it.
            if (parent == null)
            {
                GameObject.Destroy(go);
                return;
            }
            go.transform.SetParent(parent);
            go.transform.localPosition = Vector3.zero;
            go.transform.localScale = Vector3.one;
            ItemPrefBase itemPrefBase = go.GetComponent<ItemPrefBase>();
            if (itemPrefBase == null)
            {
                // Prefabs without the component get one. Itemtype is set before action runs, so
                // the caller's SetData sees the right type.
                itemPrefBase = go.AddComponent<ItemPrefBase>();
            }
            itemPrefBase.Itemtype = type;
            action(go);
        });
    }
    /// <summary>
    /// Unknown types log an error and fall back to the prop prefab path.
    /// </summary>
    public static string GetItemBasePath(ItemBaseType type)
    {
        string path = "TSUprefabs/Common/Items/PropItemBase";
        if (type == ItemBaseType.prop)
        {
            path = "TSUprefabs/Common/Items/PropItemBase";
        }
        else if (type == ItemBaseType.role)
        {
            path = "TSUprefabs/Common/Items/RoleItemBase";
        }
        else
        {
            Log.Error("未定义的基础Item地址：" + type);
        }

        return path;
    }
    public static string GetPropItemBgName(int quality)
    {
        string temp = "ItemPref_";
        // Qualities 0 to 5 map to a colour prefix; any other value logs an error and uses the gray
        // prefix.
        switch (quality)
        {
            case 0:
                return temp + "Gray_";
            case 1:
                return temp + "Green_";
            case 2:
                return temp + "Blue_";
            case 3:
                return temp + "Purple_";
            case 4:
                return temp + "Orange_";
            case 5:
                return temp + "Red_";
            default:
                Log.Error("未定义的物品质等级：" + quality);
                return temp + "Gray_";
        }
    }
    public static string GetRoleItemBgName(int quality)
    {
        string temp = "";
        // Roles use lower-case prefixes for qualities 1 to 5; any other value logs an error and
        // returns the default prefix.
        switch (quality)
        {
            case 1:
                return temp + "green_";
            case 2:
                return temp + "blue_";
            case 3:
                return temp + "purpe_";
            case 4:
                return temp + "yellow_";
            case 5:
                return temp + "red_";
            default:
                Log.Error("未定义的武将品质等级：" + quality);
                return temp + "Green_";
        }
    }
    public void Hide()
    {
        gameObject.SetActive(false);
    }
}
