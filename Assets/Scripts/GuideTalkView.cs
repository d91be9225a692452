/*
 * Shows a guide dialogue panel. Init reads a GuideConfig's param strings to choose the left or
 * right speaker, set the name, icon, text and an optional position, then adds a 0.05 s timer that
 * shows the whole text at once. A click while text is still unshown completes it. A later click
 * stops the config's voice, clears the icon, removes the timer, calls callBack and destroys the
 * object. OnAwake finds the child transforms that Init uses, and it subscribes to OnReleaseGame,
 * which also destroys the panel.
 */
using UnityEngine;
using UnityEngine.UI;

public class GuideTalkView: YoukiaUnity.App.MonoSwitch
{
    private Text txt;
    private string fullStr;
    private int textIndex;
    private YoukiaUnity.GUI.AorUI.events.AorUIEventListener listener;
    public YoukiaCore.CallBack callBack;
    Transform context;
    GuideConfig m_GuideConfig;
    AorRawImage icon;
    Transform transL;
    Transform transR;
    bool m_isFirst = true;

    public override void OnAwake()
    {
        base.OnAwake();
        context = transform.Find("context");
        transL = context.Find("npc_left");
        transR = context.Find("npc_right");

        txt = context.Find("Text").GetComponent<Text>();
        txt.text = "";
        context.gameObject.SetActive(false);
        Main.Inst.GlobalEvent.AddEvent(eName.OnReleaseGame, OnReceiveReleaseGame);

    }

    protected override void Initialization()
    {
        base.Initialization();
    }

    /// <summary>
    /// Param layout used here: [0] text, [1] name, [2] icon, [3] "true"/"false" for the left side,
    /// [4] and [5] integer x and y. param[1] is read without a length check, so at least two
    /// entries are required.
    /// </summary>
    public void Init(GuideConfig conf)
    {
        m_GuideConfig = conf;
        var param = m_GuideConfig.param;
        bool isLeft = true;

        if (param != null && param.Length >= 4)
        {
            // If param[3] exists but does not parse, TryParse leaves isLeft false, so the right
            // portrait is used.
            bool.TryParse(param[3], out isLeft);
        }
        if (param != null && param.Length > 0)
        {
            fullStr = param[0];
        }

        context.gameObject.SetActive(true);

        Transform target = null;
        if (isLeft)
        {
            target = transL;
        }
        else
        {
            target = transR;
        }

        transL.gameObject.SetActive(false);
        transR.gameObject.SetActive(false);

        target.gameObject.SetActive(true);


        Text name = target.Find("name").GetComponent<Text>();
        var country = GetCountryParam(param[1]);
        // A name of exactly four characters moves the name and NameBG up 23 units. m_isFirst keeps
        // repeated Init calls from adding the shift again.
        if (country.Length == 4 && m_isFirst)
        {
            m_isFirst = false;
            name.transform.localPosition = new Vector3(name.transform.localPosition.x, name.transform.localPosition.y + 23, name.transform.localPosition.z);
            var namebg = target.Find("NameBG");
            namebg.localPosition = new Vector3(namebg.localPosition.x, namebg.localPosition.y + 23, namebg.localPosition.z);
        }
        name.text = country;
        icon = target.Find("icon").GetComponent<AorRawImage>();
        if (param.Length > 3)
        {
            icon.LoadImage(GetCountryParam(param[2]), null, "");
        }

        listener =this.gameObject.GetComponent<YoukiaUnity.GUI.AorUI.events.AorUIEventListener>();
        // The handler is attached only when the listener component is first added, so repeated
        // Init calls do not register OnClickEvent twice.
        if (listener == null)
        {
            listener = base.gameObject.AddComponent<YoukiaUnity.GUI.AorUI.events.AorUIEventListener>();
            listener.onEventClick.AddListener(OnClickEvent);
        }
        listener.Click = true;
        textIndex = 0;
        txt.text = "";
        if (param != null && param.Length >= 6)
        {
            var x = int.Parse(param[4]);
            var y = int.Parse(param[5]);
            context.transform.localPosition = new Vector3(x, y, 0);
        }
        YoukiaCore.TimerManager.AddTimer(0.05f,OnTimer);
        transform.SetSiblingIndex(1);
    }

    void OnReceiveReleaseGame(params object[] args)
    {
        GameObject.Destroy(this.gameObject);
    }

    /// <summary>
    /// With "a|b|c" and Country 2, this returns "b". With any other segment count, it returns the
    /// first segment.
    /// </summary>
    string GetCountryParam(string param)
    {
        var p = param.Split('|');
        if (p.Length != 3)
        {
            return p[0];
        }
        return p[(int)PlayerModel.Inst.Country - 1];
    }

    private void OnTimer()
    {
        if (textIndex < fullStr.Length)
        {
            textIndex = fullStr.Length;
            txt.text = fullStr;
        }
    }

    private void OnClickEvent(GameObject o, UnityEngine.EventSystems.PointerEventData eve)
    {
        // The first click only finishes the text, and returns before any teardown.
        if (fullStr.Length > textIndex)
        {
            textIndex = fullStr.Length;
            txt.text = fullStr;
            return;
        }

        if (m_GuideConfig!=null && !string.IsNullOrEmpty(m_GuideConfig.Voice))
        {
            GameAudioManager.Inst.StopSound(m_GuideConfig.Voice);
        }

        if (null != icon)
        {
            icon.LoadImage(null, null, "");
        }
        


        YoukiaCore.TimerManager.RemoveTimer(OnTimer);
        if(null != callBack)
        {
            callBack();
        }
        GameObject.Destroy(this.gameObject);
    }

    /// <summary>
    /// Removing the timer and the global handler stops either one from calling into a destroyed
    /// object.
    /// </summary>
    protected override void OnDestroy()
    {
        YoukiaCore.TimerManager.RemoveTimer(OnTimer);
        Main.Inst.GlobalEvent.RemoveEvent(eName.OnReleaseGame, OnReceiveReleaseGame);
        base.OnDestroy();
    }

}
