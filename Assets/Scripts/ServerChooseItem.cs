/*
 * Shows one server entry in the server chooser. Awake caches the Region, Name, Icon and StateText
 * children, and InitData then fills them from a server record, asking LoginModel.Inst for the
 * state label. Awake must have run before InitData is called.
 */
using UnityEngine;
using UnityEngine.UI;
using Gradient = YoukiaUnity.GUI.AorUI.effects.Gradient;

public class ServerChooseItem : MonoBehaviour
{
    private Text mServerRegion;
    private Text mServerName;

    private AorRawImage Icon;

    private Text m_StateText;

    private Gradient m_Gradient;

    public SDK_ServerListInfo mServerData;

    private void Awake()
    {
        mServerRegion = transform.Find("Region").GetComponent<Text>();
        mServerName = transform.Find("Name").GetComponent<Text>();

        Icon = transform.Find("Icon").GetComponent<AorRawImage>();

        m_StateText = transform.Find("StateText").GetComponent<Text>();
        m_Gradient = transform.Find("StateText").GetComponent<Gradient>();
        if (null == m_Gradient)
        {
            // Adds the gradient effect when the state text lacks one, so LoginModel always
            // receives a component.
            m_Gradient = transform.Find("StateText").gameObject.AddComponent<Gradient>();
        }
    }

    public void InitData(SDK_ServerListInfo serverData)
    {
        mServerData = serverData;
        mServerRegion.text = serverData.sid + Lang.get("Login_server_item4");
        mServerName.text = serverData.name;


        m_StateText.gameObject.SetActive(true);
        string state = LoginModel.Inst.GetServerStateWithGradient(serverData,m_Gradient);
        m_StateText.text = state;

        // Loads the player's icon only in SDK mode with a non-empty icon path; otherwise the
        // default image is loaded.
        if (Main.Inst.IsSDK && !string.IsNullOrEmpty(serverData.userInfo.icon))
        {
            Icon.LoadImage(serverData.userInfo.icon);
        }
        else
        {
            Icon.LoadImage();    
        }
    }
}
