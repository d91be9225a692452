/*
 * Shows one log entry from a string of the form name$timestamp. The part before '$' is the name;
 * the part after is parsed to an int, turned into a date by TimeKit and shown as "yyyy.MM.dd
 * HH:mm". Components are looked up in InitView rather than in OnAwake.
 */
using UnityEngine;
using UnityEngine.UI;
using YoukiaUnity.App;
using YoukiaCore;

public class SociatyLogItem : MonoSwitch
{
    private Text m_name;
    private Text m_time;
    private Transform m_Transform;

    public override void OnAwake()
    {
        base.OnAwake();
    }

    public void InitView(string info)
    {
        // Input without a '$' leaves one element, so reading infoArray[1] throws
        // IndexOutOfRangeException.
        string[] infoArray = info.Split('$');
        m_Transform = transform;
        m_name = m_Transform.Find("name").GetComponent<Text>();
        m_name.text = infoArray[0];
        m_time = m_Transform.Find("time").GetComponent<Text>();
        string times = TimeKit.GetDateTime(GameUtils.Str2Int(infoArray[1])).ToString("yyyy.MM.dd HH:mm");
        m_time.text = times;
    }


}
