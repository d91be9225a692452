/*
 * Horn message window. Initialization wires the close and send buttons, loads the background and
 * input images, caps the input length, and reads the horn item from the window's start arguments
 * to show its name with a 1/owned count. Typing updates the remaining-count label. Sending passes
 * the text and item id to HornModel, and on success a tip shows and the window closes.
 */
using UnityEngine;
using YoukiaUnity.App;
using YoukiaCore;
using YoukiaUnity.GUI.AorUI.Widgets;
using UnityEngine.UI;

using YoukiaUnity.GUI.AorUI.Core;


/// <summary>
/// 喇叭界面
/// </summary>
public class HornWindow : MonoSwitch
{
    AorButton m_btnClose;
    AorButton m_btnSend;

    AorRawImage m_imgBg;        //外围背景节点
    Text m_txtWordNum;          //输入框中剩余输入的字数
    Text m_txtItemNum;
    AorImage m_imgInputBg;       //输入框背景图
    AorInputField m_kInputField; //输入框输入内容

    int m_nMaxCount;//最大的字符数

    long m_nItemId;
    protected override void Initialization ()
    {
        base.Initialization ();
        GameObject objWindow = GameUtils.GetChild(gameObject, "Window#", true);
        m_btnClose = GameUtils.GetChild<AorButton>(objWindow, "closeBtn", true);
        m_btnClose.onClick.AddListener(OnBtnCloseClick);

        m_btnSend = GameUtils.GetChild<AorButton>(objWindow, "BtnSend", true);
        m_btnSend.onClick.AddListener(OnBtnSendClick);

        m_imgBg = GameUtils.GetChild<AorRawImage>(objWindow, "Img_Bg", true);
        m_imgBg.LoadImage("Textures/bg/bg_horn");

        m_txtWordNum = GameUtils.GetChild<Text>(objWindow, "Content/remainCount", true);
        m_txtItemNum = GameUtils.GetChild<Text>(objWindow, "Txt_Num", true);
        m_imgInputBg = GameUtils.GetChild<AorImage>(objWindow, "Content/InputField", true);
        m_imgInputBg.LoadImage("Ui/MainViewNew/MainViewNew_RGB", "MainView_Official_1", null, "Ui/MainViewNew/MainViewNewMat");
        m_kInputField = GameUtils.GetChild<AorInputField>(objWindow, "Content/InputField", true);
        m_kInputField.onValueChange.AddListener(OnChange);


        // The limit of 60 is counted in CharacterLength units; the field's raw character limit is
        // set to twice that, 120.
        m_nMaxCount = 60;
        m_kInputField.characterLimit = m_nMaxCount * 2;
        m_txtWordNum.text = Lang.get("Horn_WordLimit", m_nMaxCount);

        object[] objArray = ShowWindowManager.Instance.GetStartArgs(Def.eWindowType.HornWindow);
     
        // The first start argument must be a boxed long item id.
        m_nItemId = (long)objArray[0];
        ItemConfig _ItemConfig = YoukiaCore.ConfigManager.Instance.GetConfigFromDic<ItemConfig>(m_nItemId);
        int itemCount = BagManager.Inst.GetItemDataCountBySid(_ItemConfig.id);
        // Shows "name:1/owned".
        m_txtItemNum.text = string.Format("{0}:{1}/{2}",_ItemConfig.name,1,itemCount);

    }

    private void OnChange(string content)
    {
        int showCount1 = GameUtils.CharacterLength(m_kInputField.text);

        // Over the limit, the text is cut to its first m_nMaxCount characters and the label is
        // left unchanged.
        if (showCount1 > m_nMaxCount)
        {
            m_kInputField.text = m_kInputField.text.Substring(0, m_nMaxCount);
            return;
        }
        // Remaining = limit minus the rounded-up length; a length of 13 leaves 47.
        int len = (int)Mathf.Ceil(GameUtils.CharacterLength(m_kInputField.text));
        int i = m_nMaxCount - len;
        m_txtWordNum.text = Lang.get("Horn_WordLimit", i);
    }
    void OnBtnSendClick()
    {
        // The tip and the close run only when HornModel invokes the callback.
        HornModel.Instance.SendHornInfo(m_kInputField.text,m_nItemId, delegate
        {
            PopViewManager.Instance.ShowFloatView(Lang.get("Horn_Tip_2"), 0.5f);
            OnBtnCloseClick();
        });
    }

    void OnBtnCloseClick()
    {
        ShowWindowManager.Instance.CloseUI(Def.eWindowType.HornWindow);
    }
}
