/*
 * Shows the chat model's blacklist as a scrolling list of rows and lets the player remove users
 * from it. Rows are cloned from a template object and kept in a pool, so each refresh rebinds the
 * existing rows before it creates new ones. A remove button on a row passes that row's user id
 * back to the window. The window sends the removal request and rebuilds the list only once the
 * reply callback runs.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using YoukiaUnity.GUI;
using YoukiaUnity.GUI.AorUI.layout;
using YoukiaUnity;

public class BlackListWindow : GuiTreeController
{
    GameObject m_objGrid;
    GameObject m_objUserTemp;
    GameObject m_objTip;

    AorButton m_btnClose;
    /// <summary>
    /// Pool of row wrappers that only grows: row i always shows blacklist entry i, and rows beyond
    /// the current list length are hidden rather than destroyed.
    /// </summary>
    List<SpecUserItem> m_UserList = new List<SpecUserItem>();

    AorWindowBase m_kAorWindow;
    ChatModel m_kModel;
    protected override void Initialization()
    {
        base.Initialization();

        m_objGrid = GameUtils.GetChild(gameObject, "Window#/Scroll/VisibleView/Grid");
        m_btnClose = GameUtils.GetChild<AorButton>(gameObject, "Window#/closeBtn");
        m_btnClose.onClick.AddListener(CloseView);

        m_kAorWindow = this.GetComponent<AorWindowBase>();
        m_kModel = ChatModel.Instance;
        m_objTip = GameUtils.GetChild(gameObject, "Window#/Txt_Tip");

        m_objUserTemp = GameUtils.GetChild(gameObject, "Window#/Scroll/VisibleView/Item");
        // Runs only after the grid, template, tip and model fields are assigned, because the
        // refresh reads all of them.
        UpdateView();
    }

   

    void UpdateView()
    {
        var data = m_kModel.BlackList;
        for(int i = 0;i < data.Count;i++)
        {
            // The pool is shorter than the list, so a new row is cloned from the template under
            // the grid before it is bound.
            if(m_UserList.Count <= i)
            {
                var userObj = GameUtils.addChild(m_objUserTemp, m_objGrid.transform);
                SpecUserItem script = new SpecUserItem(userObj, this);
                m_UserList.Add(script);
            }

            m_UserList[i].UpdateData(data[i]);
        }

        // Rows left over from a longer earlier list are hidden; for example, 5 pooled rows with 3
        // entries hides rows 3 and 4.
        for(int i = data.Count;i < m_UserList.Count;i++)
        {
            m_UserList[i].HideItem();
        }

        // The empty-list tip is visible only when the blacklist has no entries.
        m_objTip.SetActive(data.Count == 0);
    }

    void SendRemoveData(string uid)
    {
        // The view is rebuilt inside the callback, so the list reflects the model only after the
        // server answers.
        m_kModel.SendBlackListRemove(uid, () =>
        {
            UpdateView();
            PopViewManager.Instance.ShowFloatView(Lang.get("Chat_BlackListRemoveSucceed"), 0.5f, 0);
        });
    }

    #region 按钮
    void CloseView()
    {
        ShowWindowManager.Instance.CloseUI(Def.eWindowType.BlackListWindow);
    }
    #endregion
    /// <summary>
    /// Wraps one cloned row: it caches its child widgets once and rebinds them each time the window
    /// refreshes.
    /// </summary>
    class SpecUserItem
    {
        GameObject m_objItem;
        BlackListWindow m_parent;

        ItemPref m_kIcon;
        Text m_txtContent_1;
        Text m_txtContent_2;
        AorButton m_btnRemove;

        /// <summary>
        /// User last bound by the update method; the remove button reads its uid, so it must be set
        /// before the row is clicked.
        /// </summary>
        UserData m_nData;

        public SpecUserItem(GameObject obj, BlackListWindow parent)
        {
            m_objItem = obj;
            m_parent = parent;

            m_txtContent_1 = GameUtils.GetChild<Text>(m_objItem, "root/Txt_Content_1");
            m_txtContent_2 = GameUtils.GetChild<Text>(m_objItem, "root/Txt_Content_2");

            m_kIcon = GameUtils.GetChild<ItemPref>(m_objItem, "ItemPref");
            m_kIcon.PrefType = ItemPref.ItemPrefType.userIcon;
            
            m_btnRemove = GameUtils.GetChild<AorButton>(m_objItem, "root/Btn_Remove");

            m_btnRemove.onClick.AddListener(OnBtnRemoveClick);
        }
        public void UpdateData(UserData user)
        {
            m_nData = user;
            // First line reads "country-official name".
            m_txtContent_1.text = string.Format("{0}-{1}", GameUtils.GetCountryName(user.Country), user.OfficialName);
            if (!user.HasUnion())
            {
                m_txtContent_2.text = user.Name;
            }
            else
            {
                // Users in a union get the union name in brackets before their name.
                m_txtContent_2.text = string.Format("【{0}】{1}", user.UnionName, user.Name);
            }
            UserIconConfig config = UserIconModel.Instance.GetConfig(user.Style);
            // When no icon config is found the icon is left untouched, so a reused row keeps the
            // icon of whoever it showed before.
            if (config != null)
            {
                m_kIcon.SetData(config);
            }
            // Re-shows a row that an earlier refresh may have hidden.
            m_objItem.SetActive(true);
        }

        public void HideItem()
        {
            m_objItem.SetActive(false);
        }

        void OnBtnRemoveClick()
        {
            m_parent.SendRemoveData(m_nData.Uid);
        }
    }
}
