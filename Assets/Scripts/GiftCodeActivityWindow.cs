/*
 * Gift-code redemption panel. Its button rejects an empty input with a floating message, sends the
 * typed code to the server, and shows the awards parsed from the reply. SetActivityShortInfo
 * renames the GameObject as scriptName$sid, and SetParent attaches it under a container.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using YoukiaCore;

class GiftCodeActivityWindow : MonoBehaviour
{
    private AorButton m_getGiftBtn;
    private AorInputField m_InputField;
    private Transform m_parent;
    private Transform m_Transform;
    private ActivityShortInfo m_ActivityShortInfo;

    private void Awake()
    {
        m_Transform = transform;
    }

    private void Start()
    {
        m_InputField = m_Transform.Find("InputField").GetComponent<AorInputField>();

        m_getGiftBtn = m_Transform.Find("Btn").GetComponent<AorButton>();
        GameUtils.JustAddOneButtonEvent(m_getGiftBtn, () =>
        {
            if(string.IsNullOrEmpty(m_InputField.text))
            {
                PopViewManager.Instance.ShowFloatView(Lang.get("GiftCodeActivityWindow_1"));
                return;
            }
            GameNetBase.getNet<ActivityNet>().GetGiftPack(m_InputField.text, (erlArray) =>
            {
                // The server reply is turned into award data by ParseAward with the Borrow get
                // type, then shown in the award window.
                GetAwardManager.Instance.ShowGetAwardWindow(PlayerModel.Inst.ParseAward(erlArray, GetAwardManager.AwardGetType.Borrow));
            });
        });
    }

    public void SetActivityShortInfo(ActivityShortInfo info)
    {
        m_ActivityShortInfo = info;
        gameObject.name = m_ActivityShortInfo.scriptName + "$" + m_ActivityShortInfo.sid;
    }

    public void SetParent(Transform parent)
    {
        m_parent = parent;

        // Passing false keeps the local position, rotation and scale rather than the world ones;
        // the scale is then forced back to one.
        m_Transform.SetParent(m_parent, false);
        m_Transform.localScale = Vector3.one;
    }
}
