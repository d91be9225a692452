/*
 * Login notice window. It builds one list item per LoginModel notice, marks unread ones as those
 * whose id is missing from a comma-joined string kept in player prefs, and selects the first item.
 * Selecting an item shows its text and/or a remote image. Images are cached per URL in a
 * dictionary that a WWW coroutine fills, and failed downloads are cached as null. Each item's name
 * holds its list index, which maps a click back to its notice.
 */
using UnityEngine;
using System;
using System.Collections;
using YoukiaUnity.App;
using System.Security.Cryptography;
using YoukiaCore;
using System.Collections.Generic;
using YoukiaUnity.GUI;
using YoukiaUnity.GUI.AorUI.Core;
using YoukiaUnity.GUI.AorUI.events;
using YoukiaUnity.GUI.AorUI.Core.DataBinding;
using BattleSystem;
using UnityEngine.UI;

public class ServerNoticeWindow : MonoSwitch
{
    AorButton closeBtn;
    Transform item;
    Transform scrollGrid;
    Transform m_contextTexture;
    Text contextTxt;
    RawImage m_urlTexture;
    string m_currentUrl;

    Transform currentItem;
    protected override void Initialization()
    {
        base.Initialization();

        closeBtn = transform.Find("btn_close").GetComponent<AorButton>();
        closeBtn.onClick.AddListener(OnClickClose);

        item = transform.Find("Item");
        scrollGrid = transform.Find("Scroll/Image/Grid");
        m_contextTexture = transform.Find("contextTexture");
        contextTxt = transform.Find("contextTexture/contextTxt").GetComponent<Text>();
        m_urlTexture = transform.Find("urlTexture").GetComponent<RawImage>();
        // Read ids are kept as one comma-joined string and checked with string Contains.
        readNoticeKeys = PlayerPrefsManager.Instance.GetLoginNotice();

        Transform firstItem = null;

        for(int i = 0; i < LoginModel.Inst.NoticeList.Count; i++)
        {
            LoginNotice data = LoginModel.Inst.NoticeList[i];
            GameObject go = GameObject.Instantiate (item.gameObject) as GameObject;
            // OnSelectItem parses this name back into the NoticeList index.
            go.name = i.ToString();
            go.SetActive (true);
            var eventlistener = go.transform.GetComponent<AorUIEventListener> ();
            eventlistener.Click = true;

            eventlistener.onEventClick.AddListener(OnEvetItemClick);

            Text text = go.transform.Find("Txt_Desc").GetComponent<Text>();
            text.text = data.title;

            Transform redPoint = go.transform.Find("redPoint");
            redPoint.gameObject.SetActive(!readNoticeKeys.Contains(data.id));

            go.transform.SetParent (scrollGrid, false);

            if(firstItem == null)
            {
                firstItem = go.transform;
            }
        }

        // With no notices, firstItem stays null; currentItem is also null at this point, so
        // OnSelectItem returns at once.
        OnSelectItem(firstItem);
    }

    void OnEvetItemClick(GameObject o,UnityEngine.EventSystems.PointerEventData data)
    {
        OnSelectItem(o.transform);
    }

    void OnSelectItem(Transform tr)
    {
        // Clicking the item that is already selected does nothing.
        if (currentItem == tr)
            return;

        if(currentItem != null)
        {
            currentItem.Find("CheckMark").gameObject.SetActive(false);
        }

        currentItem = tr;
        int index = int.Parse(currentItem.gameObject.name);
        LoginNotice notice = LoginModel.Inst.NoticeList[index];

        m_contextTexture.gameObject.SetActive(false);
        m_urlTexture.gameObject.SetActive(false);

        if (!string.IsNullOrEmpty(notice.context))
        {
            m_contextTexture.gameObject.SetActive(true);
            contextTxt.text = notice.context;
        }
            
        //图片
        m_currentUrl = string.Empty;
        if (!string.IsNullOrEmpty(notice.url_Texture))
        {
            m_currentUrl = notice.url_Texture;
            if (m_urlTextureDic.ContainsKey(notice.url_Texture))
            {
                m_urlTexture.gameObject.SetActive(true);
                m_urlTexture.texture = m_urlTextureDic[notice.url_Texture];
                // A null entry in the cache means an earlier download failed, so the image stays
                // hidden and is not requested again.
                if (null == m_urlTexture.texture)
                {
                    m_urlTexture.gameObject.SetActive(false);
                }
            }
            else
            {
                StartCoroutine(loadTexture2D(notice.url_Texture));
            }
            AorButton textureBtn = m_urlTexture.transform.GetComponent<AorButton>();

            // The click handler captures this notice's url_Web and opens it in the browser.
            GameUtils.JustAddOneButtonEvent(textureBtn, () =>
            {
                //跳出url
                Application.OpenURL(notice.url_Web);
            });
        }

        //选中效果
        currentItem.Find("CheckMark").gameObject.SetActive(true);
        currentItem.Find("redPoint").gameObject.SetActive(false);

        if(!readNoticeKeys.Contains(notice.id))
        {
            // Appends the id and saves it at once, so the red dot stays off on later opens.
            readNoticeKeys = readNoticeKeys + "," + notice.id;
            PlayerPrefsManager.Instance.SaveLoginNotice(readNoticeKeys);
        }
    }

    static public bool isThisOpen = false;
    Dictionary<string, Texture> m_urlTextureDic = new Dictionary<string, Texture>();
    string readNoticeKeys;

    IEnumerator loadTexture2D(string url)
    {

        WWW _www = new WWW(url);
        yield return _www;

        // Unity's null check covers a window destroyed while the download was running.
        if (this != null)
        {

            if (string.IsNullOrEmpty(_www.error))
            {
                if (!m_urlTextureDic.ContainsKey(url))
                {
                    m_urlTextureDic.Add(url, _www.texture);
                }
            }
            else
            {
                // Caches the failure as null so later selections of this URL skip the download.
                if (!m_urlTextureDic.ContainsKey(url))
                {
                    m_urlTextureDic.Add(url, null);
                }
            }

            // If the user switched notices during the download, the image for the current
            // selection is shown only once that URL is cached too.
            if (m_urlTextureDic.ContainsKey(m_currentUrl))
            {
                m_urlTexture.gameObject.SetActive(true);
                m_urlTexture.texture = m_urlTextureDic[m_currentUrl];
            }
        }
    }

    void OnClickClose()
    {
        ShowWindowManager.Instance.CloseUI(Def.eWindowType.ServerNoticeWindow);
    }
    


    protected override void OnDestroy()
    {
        base.OnDestroy();
        // Clears the static open flag so other code can see the window is gone.
        isThisOpen = false;
        m_urlTextureDic.Clear();
        m_urlTextureDic = null;
    }
}
