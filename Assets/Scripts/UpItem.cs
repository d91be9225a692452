/*
 * Shows one requirement row in an upgrade list, built from UpItemData. A row that has an ItemData
 * shows name, needed count and owned count, colored by whether BagManager reports enough. A row
 * without one shows its text with a state icon taken from mState. The jump button acts on the
 * row's JumpType: for House it guides to the highest-level house, and for the mount types it
 * dispatches global events.
 */
using UnityEngine;
using UnityEngine.UI;
using YoukiaUnity.GUI.AorUI.Components;
using YoukiaUnity.App;
/// <summary>
/// Holds either an item requirement, when mData is set, or a plain text requirement with a met
/// flag, plus the jump target for the row's button.
/// </summary>
public class UpItemData
{
    public ItemData mData;
    public string mShowString;
    /// <summary>
    /// For text rows, true selects state icon index 0 and false selects index 1.
    /// </summary>
    public bool mState;
    public JumpType mJumpTp;


    public UpItemData(ItemData itemdata, string showstring, bool state, JumpType jump)
    {
        mData = itemdata;
        mShowString = showstring;
        mState = state;
        mJumpTp = jump;
    }

    public enum JumpType
    {
        MountForge = 0,
        MountEquip = 1,
        MountData = 2,
        MountShop = 3,
        House = 4
    }
}
public class UpItem : MonoSwitch
{
    // 组件
    private AorRawImage m_ResImage;   // 图片 
    private ImageMapping m_StateObj; // 状态
    private AorText m_ResTxt;  // 资源消耗
    private AorText m_NorTxt; // 普通

    private Transform m_Transform;

    private AorButton m_JumpBtn;

    /// <summary>
    /// Stored by RefreshItem and read by OnJumpBtn, so RefreshItem must run before the button is
    /// clicked.
    /// </summary>
    private UpItemData mData;

    private Color32 NorTxtColor = new Color32(219, 219, 219, 0);
    private Color32 contentColor = new Color32(219, 219, 219, 0);
    private Color32 HintColor = new Color32(255, 78, 78, 0);

    public override void OnAwake()
    {
        base.OnAwake();
        m_Transform = transform;
        m_ResImage = m_Transform.Find("Image").GetComponent<AorRawImage>(); // 图片
        m_StateObj = m_Transform.Find("HintIcon").GetComponent<ImageMapping>(); // 状态
        m_ResTxt = m_Transform.Find("ResName").GetComponent<AorText>(); // 资源消耗
        m_NorTxt = m_Transform.Find("NorName").GetComponent<AorText>(); // 普通
        m_JumpBtn = m_Transform.Find("Btn").GetComponent<AorButton>();

    }

    protected override void Initialization()
    {
        base.Initialization();
        m_JumpBtn.onClick.AddListener(OnJumpBtn);
    }

    public void RefreshItem(UpItemData upItemData)
    {
        mData = upItemData;
        if (upItemData.mData != null)
        {
            // Reads as name, needed count and owned count; needing 5 while holding 3 gives
            // "name:5/3".
            string tempShowText = upItemData.mData.name + ":" + upItemData.mData.count + "/" +
                                  BagManager.Inst.GetItemDataCountBySid(upItemData.mData.sid);
            if (BagManager.Inst.CheckItemCountEoungh(upItemData.mData))
            {
                m_ResTxt.text = ColorTools.HandlerTextAddColor(contentColor, tempShowText);
                m_StateObj.Index = 0;
            }
            else
            {
                m_ResTxt.text = ColorTools.HandlerTextAddColor(HintColor, tempShowText);
                m_StateObj.Index = 1;
            }
        }
        else
        {
            // Only text rows force the state icon active, while item rows change only its index.
            m_StateObj.gameObject.SetActive(true);
            m_NorTxt.text = ColorTools.HandlerTextAddColor(NorTxtColor, upItemData.mShowString);
            m_StateObj.Index = upItemData.mState ? 0 : 1;
        }
    }

    public void OnJumpBtn()
    {
        switch (mData.mJumpTp)
        {
            case UpItemData.JumpType.House:
                int[] houseLvList = new int[] { 
                BuildingManager.Inst.GetBuildingLv(BuildingSID.House1_1),
                BuildingManager.Inst.GetBuildingLv(BuildingSID.House1_2),
                BuildingManager.Inst.GetBuildingLv(BuildingSID.House1_3),
                BuildingManager.Inst.GetBuildingLv(BuildingSID.House1_4)
            };
                // Guides to the first house in list order that holds the highest level, so levels
                // {3, 5, 5, 2} choose House1_2.
                int maxLv = Mathf.Max(houseLvList);

                if (houseLvList[0] == maxLv)
                {
                    FunctionGuide.Instance.GuideBuilding(BuildingSID.House1_1);
                    break;
                }
                else if (houseLvList[1] == maxLv)
                {
                    FunctionGuide.Instance.GuideBuilding(BuildingSID.House1_2);
                    break;
                }
                else if (houseLvList[2] == maxLv)
                {
                    FunctionGuide.Instance.GuideBuilding(BuildingSID.House1_3);
                    break;
                }
                else if (houseLvList[3] == maxLv)
                {
                    FunctionGuide.Instance.GuideBuilding(BuildingSID.House1_4);
                    break;
                }
                break;

            case UpItemData.JumpType.MountData:
                YKApplication.Instance.GlobalEvent.DispatchEvent(eNameUI.MountEquipNodeHide);
                break;
            case UpItemData.JumpType.MountEquip:
                // Reads the item's sid, so this jump needs a row built with an ItemData.
                YKApplication.Instance.GlobalEvent.DispatchEvent(eNameUI.MountJumpEquip, (int)mData.mData.sid);// 坐骑装备界面
                break;
            case UpItemData.JumpType.MountForge:
                YKApplication.Instance.GlobalEvent.DispatchEvent(eNameUI.MountEquipNodeHide);
                break;
            case UpItemData.JumpType.MountShop:
                break;
        }

    }

}
