/*
 * Shows one speech bubble for a role. InitView fills in the icon, name and text once. Update then
 * moves the bubble every frame to the screen point four units above the target, and destroys it
 * when the target is gone or the duration has passed. Awake must run before InitView, since it
 * finds the child widgets that InitView writes to.
 */
using UnityEngine;
using UnityEngine.UI;
using FrameWork;
using YoukiaUnity.Resource;
using YoukiaUnity.App;
using YoukiaCore;

/// <summary>
/// 交谈的气泡
/// </summary>
public class ChatBubbleUI : MonoBehaviour
{
    private AorRawImage m_icon;
    private Text m_roleName;
    private Text m_content;
    private Transform m_Transform;
    private Transform m_target;
    private float m_timeCount;
    /// <summary>
    /// Default lifetime in seconds. InitView replaces it, and Update compares the running
    /// m_timeCount against it.
    /// </summary>
    private float m_duration = 1.0f;
    private Camera m_camera;

    private void Awake()
    {
        m_Transform = transform;
        m_content = m_Transform.Find("Back/Text").GetComponent<Text>();
        m_roleName = m_Transform.Find("nameBack1/nameBack2/Text").GetComponent<Text>();
        m_icon = m_Transform.Find("headIcon").GetComponent<AorRawImage>();
    }

    public void InitView(long sid, int pos, string roleName, string icon, string content, float duration, Transform target, Camera camera)
    {
        m_icon.LoadImage(icon);
        RoleConfig config = ConfigManager.Instance.GetConfigFromDic<RoleConfig>(sid);
        // The icon is mirrored by a 180 degree turn about Y when the role's IconShowReverseType
        // matches the side: type 2 on the left side (pos 0), type 1 on any other side.
        if (pos == 0)
        {
            if (config.IconShowReverseType == 2)
            {
                m_icon.transform.localEulerAngles = new Vector3(0, 180, 0);
            }
        }
        else
        {
            if (config.IconShowReverseType == 1)
            {
                m_icon.transform.localEulerAngles = new Vector3(0, 180, 0);
            }
        }
        m_roleName.text = roleName;
        m_camera = camera;
        m_target = target;
        m_content.text = content;
        // The timed Destroy is a second limit alongside the counter in Update, and whichever
        // expires first removes the bubble.
        Destroy(gameObject, duration);
        m_duration = duration;
    }

    private void Update()
    {
        if (null == m_target)
        {
            Destroy(gameObject);
            return;
        }

        m_timeCount += Time.deltaTime;
        if (m_timeCount >= m_duration)
        {
            Destroy(gameObject);
            return;
        }

        (m_Transform as RectTransform).anchoredPosition = GameUtils.WorldToViewPoint(m_camera, m_target.position + new Vector3(0, 4, 0));
    }

    private void OnDestroy()
    {
        m_camera = null;
    }
}
