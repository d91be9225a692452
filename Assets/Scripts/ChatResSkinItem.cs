/*
 * Builds one entry in a chat-bubble skin list. OnAwake caches child widgets by path, and every
 * other method relies on those references, so it must run before InitItem. InitItem binds a
 * ResSkinData and lays out two sample bubbles from its config. RefreshItem and UpdateUsing re-read
 * ResSkinModel to update the in-use and locked tags.
 */
using UnityEngine;
using System;
using UnityEngine.UI;
using YoukiaCore;
using YoukiaUnity.App;
using YoukiaUnity.ResLoad;

public class ChatResSkinItem : MonoSwitch
{
    private AorButton btn;
    private Transform grayParent;
    private Text title;
    private GameObject usingTag;

    private Transform unlockTag;
    private Text unlockTagText;

    private GameObject selectBG;
    private AorImage Chat1BG;
    private AorTextIncSprites Chat1Text;
    private AorImage Chat2BG;
    private AorTextIncSprites Chat2Text;

    public ResSkinData showData;

    public override void OnAwake()
    {
        base.OnAwake();
        Transform t = transform;
        btn = t.GetComponent<AorButton>();
        grayParent = t.Find("GrayPanel");
        title = grayParent.Find("Title/Text").GetComponent<Text>();
        usingTag = grayParent.Find("UsingTag").gameObject;
        unlockTag = t.Find("Tag");
        unlockTagText = unlockTag.Find("Text").GetComponent<Text>();
        selectBG = t.Find("Select").gameObject;
        Chat1BG = t.Find("Chat1/Content").GetComponent<AorImage>();
        Chat1Text = t.Find("Chat1/Text").GetComponent<AorTextIncSprites>();
        Chat2BG = t.Find("Chat2/Content").GetComponent<AorImage>();
        Chat2Text = t.Find("Chat2/Text").GetComponent<AorTextIncSprites>();
    }

    public void RefreshItem()
    {
        // Returns early when InitItem has not bound data yet, because UpdateUsing reads showData.
        if (showData == null)
        {
            return;
        }
        UpdateUsing();
        unlockTag.gameObject.SetActive(!showData.IsUnClock());
    }

    public void InitItem(ResSkinData _data, CallBack _click)
    {
        showData = _data;
        // Replacing the event rather than adding to it keeps repeated InitItem calls on a reused
        // item from stacking click handlers.
        btn.onClick = new Button.ButtonClickedEvent();
        btn.onClick.AddListener(() => { _click(); });
        title.text = showData.Config.name;
        UpdateUsing();
        unlockTag.gameObject.SetActive(!showData.IsUnClock());

        // paths[0] is the left bubble sprite and paths[1] the right one; both are loaded from the
        // same chat atlas.
        string[] paths = showData.Config.path;
        ChatSkinValueData c = showData.Config.ChatSkinValueData;
        Chat1BG.LoadImage("Ui/ChatView/Atlas_ChatView_RGB", paths[0]);
        Chat2BG.LoadImage("Ui/ChatView/Atlas_ChatView_RGB", paths[1]);
        Chat1BG.rectTransform.anchoredPosition = c.ImageOffect_L;
        Chat2BG.rectTransform.anchoredPosition = c.ImageOffect_R;
        Chat1Text.rectTransform.anchoredPosition = c.TextOffect_L;
        Chat2Text.rectTransform.anchoredPosition = c.TextOffect_R;
        Chat1Text.color = c.TextColor;
        Chat2Text.color = c.TextColor;

        string tips = showData.Config.tip;
        // The tip holds both bubble texts joined by '+'. The first part is a format string that
        // receives the localized app name, and the second is used as it stands. For "Hi
        // {0}+Thanks", the left bubble shows "Hi " plus the app name and the right bubble shows
        // "Thanks".
        string[] texts = tips.Split('+');
        if (Main.Inst.IsSDK)
        {
            if (SDKHandler.inst.AppInfo != null)
            {
                Chat1Text.text = string.Format(texts[0], Lang.get("AppName"));
            }
            else
            {
                Chat1Text.text = string.Format(texts[0], Lang.get("AppName"));
            }
        }
        else
        {
            Chat1Text.text = string.Format(texts[0], Lang.get("AppName"));
        }
        Chat2Text.text = texts[1];

        // The right text is sized to its preferred size first, so the background sizes below are
        // based on the laid-out text.
        Chat2Text.rectTransform.sizeDelta = new Vector2(Chat2Text.preferredWidth, Chat2Text.preferredHeight);
        // BgRect x and y act as the minimum background width and height, while its width and
        // height are padding added to the text's preferred size. For BgRect (100, 60, 40, 20) and
        // a right text preferring 80 by 30, the right background becomes max(100, 120) = 120 wide
        // and max(60, 50) = 60 high. The left background changes only its height.
        Chat1BG.rectTransform.sizeDelta = new Vector2(Chat1BG.rectTransform.sizeDelta.x, Mathf.Max(c.BgRect.y, Chat1Text.preferredHeight + c.BgRect.height));
        Chat2BG.rectTransform.sizeDelta = new Vector2(Mathf.Max(c.BgRect.x, Chat2Text.preferredWidth + c.BgRect.width), Mathf.Max(c.BgRect.y, Chat2Text.preferredHeight + c.BgRect.height));

    }

    public void SetSelect(bool _value)
    {
        selectBG.SetActive(_value);
    }

    public void UpdateUsing(){
        // The in-use tag shows only when this skin's Sid equals the mineChatSkinSid held by
        // ResSkinModel.
        usingTag.SetActive(ResSkinModel.Inst.mineChatSkinSid == showData.Sid);
        unlockTagText.text = showData.Config.unclockTip;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
    }

}
