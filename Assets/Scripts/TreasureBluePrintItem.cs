/*
 * One cell of the blueprint selection list. InitData binds the clone, the select callback and the
 * owning TreasureBluePrintSelectView, and draws icon, type, quality-coloured name and hook state.
 * A hook click first asks the view's CheckEnableAdd, passing true when the cell is not yet
 * selected, and only if it agrees flips the hook and reports the clone through the callback.
 */
using UnityEngine;
using UnityEngine.UI;


public class TreasureBluePrintItem : MonoBehaviour
{
    private ItemPref m_kItemPref;
    private Text m_txtName;
    private Text m_txtType;
    private AorButton m_btnHook;
    private GameObject m_objHook;

    private YoukiaCore.CallBack<ItemData> m_callBack;
    private ItemData m_nData;
    private bool m_bSelect;

    private TreasureBluePrintSelectView m_parent;

    void Awake()
    {
        m_kItemPref = GameUtils.GetChild<ItemPref>(gameObject, "EquipItem");
        m_txtName = GameUtils.GetChild<Text>(gameObject, "nameBack/Text");
        m_txtType = GameUtils.GetChild<Text>(gameObject, "Txt_Type");
        m_btnHook = GameUtils.GetChild<AorButton>(gameObject, "BtnHook");
        m_btnHook.onClick.AddListener(OnBtnHookClick);
        m_objHook = GameUtils.GetChild(gameObject, "BtnHook/hook");
    }

    public void InitData(ItemData item, bool bSelect, YoukiaCore.CallBack<ItemData> back, TreasureBluePrintSelectView parent)
    {
        m_parent = parent;

        m_nData = item;
        m_callBack = back;
        m_kItemPref.SetData(item);

        ItemConfig baseData = item.baseData;
        m_txtType.text = string.Format("[{0}]", item.GetTypeName());

        m_txtName.text = baseData.name;
        m_txtName.color = GameUtils.GetColorByQuality(baseData.quality);
        m_bSelect = bSelect;
        m_objHook.SetActive(bSelect);
    }

    private void OnBtnHookClick()
    {
        // A refusal leaves the hook and selection state unchanged.
        if (!m_parent.CheckEnableAdd(!m_bSelect, m_nData))
        {
            return;
        }

        if (null != m_callBack)
        {
            m_bSelect = !m_bSelect;
            m_objHook.SetActive(m_bSelect);
            m_callBack(m_nData);
        }
    }
}
