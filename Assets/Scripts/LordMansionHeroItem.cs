/*
 * One row in the hero selection list. Awake caches the row's child widgets and wires the assign
 * and replace buttons to the same handler. InitRole fills the row from a RoleData and keeps the
 * callback that the handler invokes. Whether the assign or the replace button shows depends on
 * LordMansionModel reporting the hero as already assigned. A tip icon appears only when the role
 * is in a formation, with its sprite picked by that formation's index.
 */
using UnityEngine;
using UnityEngine.UI;
using YoukiaCore;
using YoukiaUnity.GUI;

/// <summary>
/// 条目-武将
/// </summary>
public class LordMansionHeroItem : MonoBehaviour
{
    private Text m_txtName;
    private Text m_txtLevel;
    private AorImage m_imgArmy;
    private AorButton m_btnItem;
    private AorButton m_btnAssign;
    private AorButton m_btnReplace;
    private ItemPref m_ItemPref;
    private AorImage m_imgTeamTip;

    private RoleData m_roleData;
    private CallBack m_callBack;
    /// <summary>
    /// Cached from LordMansionModel in InitRole; it only decides which of the two buttons is
    /// visible.
    /// </summary>
    private bool m_bIsAssigned;     // 是否被指派

    private void Awake()
    {
        m_btnItem = GameUtils.GetChild<AorButton>(gameObject, "Btn");
        m_btnItem.onClick.AddListener(OnBtnItemClick);
        m_btnAssign = GameUtils.GetChild<AorButton>(gameObject, "BtnAssign");
        m_btnAssign.onClick.AddListener(OnBtnAssignClick);
        m_btnReplace = GameUtils.GetChild<AorButton>(gameObject, "BtnReplace");
        m_btnReplace.onClick.AddListener(OnBtnAssignClick);

        m_ItemPref = GameUtils.GetChild<ItemPref>(gameObject, "RoleItemNew");

        m_txtName = GameUtils.GetChild<Text>(gameObject, "nameBack/Text");
        m_txtLevel = GameUtils.GetChild<Text>(gameObject, "level");
        m_imgArmy = GameUtils.GetChild<AorImage>(gameObject, "army");
        m_imgTeamTip = GameUtils.GetChild<AorImage>(gameObject, "Tip");
    }

    /// <summary>
    /// Every state-dependent widget is set in both branches, so a row that is bound again carries
    /// nothing over from the role it showed before.
    /// </summary>
    public void InitRole(RoleData data, int pos, CallBack callBack)
    {
        m_roleData = data;
        m_callBack = callBack;
        m_ItemPref.SetData(data, false);
        m_ItemPref.ShowLevel(true);
        m_txtName.text = GameUtils.CommonRoleNameFormat(data);
        m_imgArmy.LoadImage("Ui/Common_New/Common_New_RGB", GameUtils.GetSoldierSpriteNameByType(data.baseConfig.commanderType));
        m_txtLevel.text = Lang.get("BuildingUpgrade_LV1") + data.Lv.ToString();

        // Membership is checked by uid, but the formation index is looked up by sid, so both
        // identifiers must be valid on the RoleData.
        bool isInFormation = FormationManager.Instance.IsRoleInFormation(data.uid);
        if (isInFormation)
        {
            m_imgTeamTip.gameObject.SetActive(true);
            int formationIndex = FormationManager.Instance.GetFormationIndexByRoleSid(
                                              data.sid);
            m_imgTeamTip.LoadImage("Ui/Common_New/Common_New_RGB",
                                             GameUtils.GetFormationTipSpriteName(formationIndex));
        }
        else
        {
            m_imgTeamTip.gameObject.SetActive(false);
        }

        // 是否被指派
        m_bIsAssigned = LordMansionModel.Instance.CheckHeroIsAssigned(data.uid);
        // Exactly one of the two buttons is active: assign for a free hero, replace for one
        // already assigned.
        m_btnAssign.gameObject.SetActive(!m_bIsAssigned);
        m_btnReplace.gameObject.SetActive(m_bIsAssigned);
    }

    private void OnBtnAssignClick()
    {
        // A row bound without a callback ignores clicks on either button.
        if (null != m_callBack)
            m_callBack();
    }

    private void OnBtnItemClick()
    {
    }
}
