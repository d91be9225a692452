/*
 * Fills an armament info panel from either a live ArmamentData, which carries its star, or a bare
 * ArmamentConfig, which is treated as star 0. The constructor resolves the child widgets by path
 * once, including five star objects and five attribute rows. Each UpdateData writes the name and
 * description, refreshes the attribute rows and the attack interval through UpdateAttrList, and
 * reloads the 3D model through UpdateModel. UpdateModel picks the model's scale and rotation by
 * sid. Both UpdateData overloads set the skill name to the shared null text and hide the skill
 * description.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ArmamentView_Info
{
    private GameObject m_objWgt;
    private VerticalLayoutGroup m_gridInfo;
    private Text m_txtName;
    private Text m_txtDesc;
    private GameObject m_objStarWgt;
    private List<GameObject> m_objStarList = new List<GameObject>();
    private AorImage m_imgRank;
    private GameObject m_objAttackInternal;
    private Text m_txtAttackInternal;

    // 兵种加成list
    private List<SpecAttrItem> m_kAttrList = new List<SpecAttrItem>();

    private Text m_txtSkillName;
    private Text m_txtSkillDesc;

    private GameObject m_objModelRoot;

    public ArmamentView_Info(GameObject obj)
    {
        m_objWgt = obj;
        m_gridInfo = GameUtils.GetChild<VerticalLayoutGroup>(m_objWgt, "Info/Grid");
        m_txtName = GameUtils.GetChild<Text>(m_objWgt, "Txt_Name");
        m_txtDesc = GameUtils.GetChild<Text>(m_objWgt, "Txt_Desc");
        m_objStarWgt = GameUtils.GetChild(m_objWgt, "Star");
        // Star objects are found at Star/Star/0 through Star/Star/4 under the panel, so the prefab
        // is expected to hold these five.
        for (int i = 0; i < 5; i++)
        {
            GameObject go_star = GameUtils.GetChild(m_objStarWgt, string.Format("Star/{0}", i));
            m_objStarList.Add(go_star);
        }
        m_imgRank = GameUtils.GetChild<AorImage>(m_objWgt, "Img_Rank");
        // Rows are found as Attr_1 to Attr_5 and are later written by list index, so at most five
        // attribute pairs fit.
        for (int i = 0; i < 5; i++)
        {
            GameObject go = GameUtils.GetChild(m_gridInfo.gameObject, string.Format("Attr_{0}", (i + 1)));
            SpecAttrItem item = new SpecAttrItem(go);
            m_kAttrList.Add(item);
        }

        m_objAttackInternal = GameUtils.GetChild(m_gridInfo.gameObject, "AttackInternal");
        m_txtAttackInternal = GameUtils.GetChild<Text>(m_objAttackInternal, "Txt_Name");
        m_txtSkillName = GameUtils.GetChild<Text>(m_gridInfo.gameObject, "Skill/Txt_Name");
        m_txtSkillDesc = GameUtils.GetChild<Text>(m_gridInfo.gameObject, "Txt_SkillDesc");

        m_objModelRoot = GameUtils.GetChild(m_objWgt, "ModelRoot");
    }

    public void UpdateData(ArmamentData data)
    {
        // A non-zero star is appended to the name, so star 3 gives "Name+3". Star 0 leaves the
        // name bare.
        string star = data.Star == 0 ? "" : "+" + data.Star.ToString();
        m_txtName.text = data.BaseData.name + star;
        m_txtDesc.text = data.BaseData.desc;
        // The star objects sit under this parent, so the active flags set below only show once the
        // parent is active.
        m_objStarWgt.SetActive(false);
        // The total star count is converted to a number of lit stars, and object i is active only
        // while i is below it. A result of 2 lights objects 0 and 1.
        int n_CurStar = GameUtils.GetCurStarBySumStar(data.Star);
        for (int i = 0; i < m_objStarList.Count; i++)
        {
            m_objStarList[i].SetActive(i < n_CurStar);
        }

        UpdateAttrList(data.BaseData, data.Star);
        UpdateModel(data.Sid, ArmamentModel.Instance.GetModel(data.Sid, data.Star));
        m_txtSkillName.text = Lang.get("Common_Null");
        m_txtSkillDesc.gameObject.SetActive(false);
    }

    /** 更新信息 */
    public void UpdateData(ArmamentConfig data)
    {
        m_txtName.text = data.name;
        m_txtDesc.text = data.desc;
        m_objStarWgt.SetActive(false);
        UpdateAttrList(data, 0);
        UpdateModel(data.id, ArmamentModel.Instance.GetModel(data.id, 0));
        m_txtSkillName.text = Lang.get("Common_Null");
        m_txtSkillDesc.gameObject.SetActive(false);
    }

    /**更新模型*/
    private void UpdateModel(long sid, string model)
    {
        // The model root is cleared before the asynchronous load starts.
        GameUtils.ClearChildren(m_objModelRoot.transform);
        float scale = GetModelScaleBySid(sid);
        // The prefab comes from a pool through a callback that runs later. The callback checks the
        // model root before parenting to it and resets local position and scale so the model sits
        // at the root's origin.
        YoukiaUnity.GUI.AorUI.Core.AorUIAssetLoader.LoadPrefabFromPool("TSUprefabs/Common/Model/RoleModel", (go) =>
        {
            if (this == null)
            {
                Object.Destroy(go);
                return;
            }
            if (m_objModelRoot != null)
            {
                go.transform.SetParent(m_objModelRoot.transform);
                go.transform.localPosition = Vector3.zero;
                go.transform.localScale = Vector3.one;
            }
            CommonModelView view = go.GetComponent<CommonModelView>();
            // A pooled prefab may lack the view component, so it is added when missing.
            if (view == null)
            {
                view = go.AddComponent<CommonModelView>();
            }
            view.UpdateRoleRootPos(new Vector3(0, -1f, 74.5f));
            view.UpdateRoleRootRotate(GetModelRotateBySid(sid));
            view.OnInitView(model, "idle", new Vector3(330, 330, 0), scale, true);
        });
    }
    /**获取模型缩放*/
    private float GetModelScaleBySid(long sid)
    {
        // Four sids get their own scale (0.6, 0.65, 0.7, 0.7). Any other sid uses 0.5.
        if (sid == 23101)
        {
            return 0.6f;
        }
        if (sid == 23301)
        {
            return 0.65f;
        }
        if (sid == 23401)
        {
            return 0.7f;
        }
        else if (sid == 23201)
        {
            return 0.7f;
        }
        return 0.5f;
    }

    /**角度*/
    private Vector3 GetModelRotateBySid(long sid)
    {
        // Only sid 23201 gets its own rotation. Every other sid uses (-18, 45, -20).
        if (sid == 23201)
        {
            return new Vector3(16, -131f, 18);
        }
        return new Vector3(-18, 45f, -20);
    }

    /**更新属性加成*/
    private void UpdateAttrList(ArmamentConfig config, int curStar)
    {
        // GetAttrDesc returns (original, new) text pairs. The first attrs.Count rows show them and
        // the rest are hidden, so three pairs fill Attr_1 to Attr_3 and hide Attr_4 and Attr_5.
        List<KeyValuePair<string, string>> attrs = ArmamentModel.Instance.GetAttrDesc(config, curStar);
        for (int i = 0; i < attrs.Count; i++)
        {
            m_kAttrList[i].Update(attrs[i].Key, attrs[i].Value);
        }
        for (int i = attrs.Count; i < m_kAttrList.Count; i++)
        {
            m_kAttrList[i].Hide();
        }
        //更新攻击间隔
        float attackInternal = ArmamentModel.Instance.GetAttackInternal(config);
        // An interval of zero or less hides the row. Otherwise the number is shown followed by the
        // localized seconds unit.
        if (attackInternal > 0)
        {
            m_objAttackInternal.SetActive(true);
            m_txtAttackInternal.text = string.Format("{0}{1}", attackInternal, Lang.get("Unit_Second"));
        }
        else
        {
            m_objAttackInternal.SetActive(false);
        }
    }

    /// <summary>
    /// One attribute row, made of an original value, a new value and an arrow between them.
    /// </summary>
    private class SpecAttrItem
    {
        private GameObject m_objItem;
        private GameObject m_objArrow;
        private Text m_txtOrigin;
        private Text m_txtNew;

        public SpecAttrItem(GameObject obj)
        {
            m_objItem = obj;
            m_txtOrigin = GameUtils.GetChild<Text>(obj, "Origin");
            m_txtNew = GameUtils.GetChild<Text>(obj, "New");
            m_objArrow = GameUtils.GetChild(obj, "Arrow");
        }

        public void Update(string originAttr, string newAttr)
        {
            m_objItem.SetActive(true);
            m_txtOrigin.text = originAttr;
            m_txtNew.text = newAttr;
            // The arrow shows only when a new value is given, so an empty new value leaves just
            // the original.
            m_objArrow.SetActive(!newAttr.Equals(string.Empty));
        }

        public void Hide()
        {
            m_objItem.SetActive(false);
        }
    }
}
