/*
 * Shows the player's chat blacklist as a pooled list of rows and lets each row send a removal
 * request. UpdateView loads the row template once, asynchronously, and then calls UpdateList.
 * UpdateList fills rows from ChatModel.BlackList, creating rows only when the pool is too small
 * and hiding the rows left over. Each SpecUserItem holds a back-reference to its parent view. A
 * Remove click therefore goes through SendRemoveData to the model, and the success callback
 * redraws the whole view.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using YoukiaUnity.App;
using YoukiaUnity.Resource;
using YoukiaCore;

public class ChatView_BlackList
{
    /// <summary>
    /// Root widget; UpdateView and Hide switch its active state.
    /// </summary>
    private GameObject m_objWgt;
    private GameObject m_objGrid;
    /// <summary>
    /// Row template loaded on first use; null until the async load returns. It stays under the
    /// grid, inactive, and rows are cloned from it.
    /// </summary>
    private GameObject m_objUserTemp;
    private ChatModel m_kModel;
    /// <summary>
    /// Pool of row wrappers, indexed like the blacklist; rows are reused across refreshes and never
    /// removed.
    /// </summary>
    private List<SpecUserItem> m_UserList = new List<SpecUserItem>();

    public ChatView_BlackList(GameObject obj)
    {
        m_objWgt = obj;
        m_objGrid = GameUtils.GetChild(obj, "Panel/Grid");
        m_kModel = ChatModel.Instance;
    }

    public void UpdateView()
    {
        m_objWgt.SetActive(true);
        // The template is loaded only on the first call; later calls go straight to UpdateList.
        if (m_objUserTemp == null)
        {
            YKApplication.Instance.GetManager<ResourcesManager>().LoadObject("TSUprefabs/ChatView/ChatView_BlackListItem", (obj) =>
            {
                if (obj == null)
                {
                    return;
                }
                // Guard for the load callback running after the view is gone; the loaded object is
                // destroyed so it is not left behind.
                if (this == null)
                {
                    GameObject.Destroy((obj as FrameWork.FResourceRefKeeper).gameObject);
                    return;
                }
                var go = obj as FrameWork.FResourceRefKeeper;
                // Passing false to SetParent keeps the local layout of the prefab instead of its
                // world position.
                go.transform.SetParent(m_objGrid.transform, false);
                m_objUserTemp = go.gameObject;
                // The template stays hidden, so it never shows as a blank row beside the clones.
                m_objUserTemp.SetActive(false);
                // The list can only be built after the template exists, so the first build happens
                // inside the callback.
                UpdateList();
            });
        }
        else
        {
            UpdateList();
        }
    }

    private void UpdateList()
    {
        var users = m_kModel.BlackList;
        for (int i = 0; i < users.Count; i++)
        {
            // The pool grows only when the blacklist is longer than any earlier one; existing rows
            // are rebound with new data.
            if (m_UserList.Count <= i)
            {
                var obj = GameUtils.addChild(m_objUserTemp, m_objGrid.transform);
                SpecUserItem item = new SpecUserItem(obj, this);
                m_UserList.Add(item);
            }
            m_UserList[i].UpdateData(users[i]);
        }
        // Rows beyond the current count are hidden, not destroyed. With 5 pooled rows and 3
        // blocked users, rows 0-2 get data and rows 3-4 are hidden.
        for (int i = users.Count; i < m_UserList.Count; i++)
        {
            m_UserList[i].HideItem();
        }
    }

    public void Hide()
    {
        m_objWgt.SetActive(false);
    }

    /// <summary>
    /// Called by SpecUserItem through its parent reference; the view refreshes only after the model
    /// reports success.
    /// </summary>
    private void SendRemoveData(string uid)
    {
        m_kModel.SendBlackListRemove(uid, () =>
            {
                // Redraws from the model's BlackList, so the removed user's row is hidden or
                // reused.
                UpdateView();
                PopViewManager.Instance.ShowFloatView(Lang.Get("Chat_BlackListRemoveSucceed"));
            });
    }

    /// <summary>
    /// One pooled blacklist row. It binds a UserData to its widgets and forwards Remove clicks to
    /// the parent view.
    /// </summary>
    private class SpecUserItem
    {
        private GameObject m_objItem;
        private ChatView_BlackList m_parent;
        private ItemPref m_kIcon;
        private AorImage m_imgCountry;
        private Text m_txtName;
        private Text m_txtVip;
        private Text m_txtOffice;
        private Text m_txtUnion;
        private AorButton m_btnRemove;

        /// <summary>
        /// The user currently shown; the Remove button reads its Uid, so UpdateData must run before
        /// the button can be used.
        /// </summary>
        private UserData m_nData;

        public SpecUserItem(GameObject obj, ChatView_BlackList parent)
        {
            m_objItem = obj;
            m_parent = parent;
            m_txtName = GameUtils.GetChild<Text>(m_objItem, "root/Txt_Name");
            m_txtVip = GameUtils.GetChild<Text>(m_objItem, "root/Txt_Vip");
            m_txtOffice = GameUtils.GetChild<Text>(m_objItem, "root/Txt_Office");
            m_txtUnion = GameUtils.GetChild<Text>(m_objItem, "root/Txt_Union");
            m_imgCountry = GameUtils.GetChild<AorImage>(m_objItem, "root/Img_Country");
            m_kIcon = GameUtils.GetChild<ItemPref>(m_objItem, "ItemPref");
            m_kIcon.PrefType = ItemPref.ItemPrefType.userIcon;
            m_btnRemove = GameUtils.GetChild<AorButton>(m_objItem, "root/Btn_Remove");
            // Added once, in the constructor. Rebinding data does not add more listeners, so a
            // reused row still fires one request per click.
            m_btnRemove.onClick.AddListener(OnBtnRemoveClick);
        }

        public void UpdateData(UserData user)
        {
            m_nData = user;
            m_txtName.text = user.Name;
            m_txtVip.text = string.Format("VIP{0}", user.Vip);
            // Places the VIP label 15 units past the name's rendered width. A name at x=0 with
            // preferred width 80 puts VIP at x=95.
            m_txtVip.transform.localPosition = new Vector3(m_txtName.transform.localPosition.x + m_txtName.preferredWidth + 15, m_txtVip.transform.localPosition.y, 0);
            m_txtOffice.text = Lang.Get("Common_Official", user.OfficialName);
            // Users without a union show the localized "none" text inside the same union template.
            if (!user.HasUnion())
            {
                m_txtUnion.text = Lang.Get("Common_Union", Lang.Get("Common_Null"));
            }
            else
            {
                m_txtUnion.text = Lang.Get("Common_Union", user.UnionName);
            }


            m_imgCountry.LoadImage("Ui/Common_New/Common_New_RGB", GameUtils.GetCountryFlagSpriteName(user.Country));
            var cfg = UserIconModel.Instance.GetConfig(user.Style);
            // If no icon config matches the user's Style, the icon is not updated and keeps what
            // the reused row showed before.
            if (cfg != null)
                m_kIcon.SetData(cfg);
            // Reactivates rows that an earlier UpdateList hid.
            m_objItem.SetActive(true);
        }

        public void HideItem()
        {
            m_objItem.SetActive(false);
        }

        private void OnBtnRemoveClick()
        {
            m_parent.SendRemoveData(m_nData.Uid);
        }
    }
}
