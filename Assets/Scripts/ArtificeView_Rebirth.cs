/*
 * Drives the rebirth panel of the artifice view: it shows the roles chosen for rebirth, the items
 * that rebirth would return and the gold cost, then sends the rebirth request. Show clears the
 * selection and calls UpdateData, which rebuilds every part of the panel from
 * m_nRebirthRoleDataList. The role picker, the cancel button and a successful request all end by
 * calling UpdateData again. UpdateGold and OnBtnSureClick both read the cost from
 * BagManager.GetRebirthCostGold, so the button state and the check on press use the same number.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using System.Text;
using System.Linq;
using YoukiaCore;
public class ArtificeView_Rebirth
{
    GameObject m_objWgt;
    /// <summary>
    /// Owner view whose mask is shown while a rebirth request and its result animation are pending.
    /// </summary>
    ArtificeViewController m_parent;

    /// <summary>
    /// Becomes the same list object as _ItemDataList once ShowItemListPanel has run, so RefreshItem
    /// sees whatever UpdateData last filled.
    /// </summary>
    List<ItemData> m_nowDataList;

    Text _rmbText;
    Transform _right;
    AorButton _BtnSure;

    List<ItemData> _ItemDataList = new List<ItemData>();
    /// <summary>
    /// Roles picked for rebirth; empty means no selection. Nothing in this class adds entries: the
    /// list is handed to the HeroRebirthView window and read back when that window's callback
    /// reruns UpdateData.
    /// </summary>
    List<KeyValuePair<int, RoleData>> m_nRebirthRoleDataList = new List<KeyValuePair<int, RoleData>>();

    /// <summary>
    /// The fixed child nodes under "right" are looked up once here, and the sure button listener is
    /// attached only here, so it is added once per instance.
    /// </summary>
    public ArtificeView_Rebirth(GameObject obj, ArtificeViewController parent)
    {
        m_objWgt = obj;
        m_parent = parent;
        _right = m_objWgt.transform.Find("right");
        _rmbText = _right.Find("rmb/Text").GetComponent<Text>();
        _BtnSure = _right.Find("Btn_Sure").GetComponent<AorButton>();
        _BtnSure.onClick.AddListener(OnBtnSureClick);

    }
    /// <summary>
    /// Clearing on every Show means reopening the panel always starts with no roles chosen.
    /// </summary>
    public void Show()
    {
        m_objWgt.SetActive(true);
        m_nRebirthRoleDataList.Clear();
        UpdateData();
    }
    /// <summary>
    /// Rebuilds the whole panel from the current selection. It runs again after every change, so
    /// each step must be repeatable: the item list is cleared before refilling, and button handlers
    /// go through JustAddOneButtonEvent rather than AddListener.
    /// </summary>
    void UpdateData()
    {
        m_objWgt.SetActive(true);
        Transform panel = _right.Find("ListPanel/ScrollList/Panel");
        // The left title is visible only while nothing is selected.
        if (m_nRebirthRoleDataList.Count > 0)
        {
            m_objWgt.transform.Find("left/Back/Bg/Title").gameObject.SetActive(false);
        }
        else
        {
            m_objWgt.transform.Find("left/Back/Bg/Title").gameObject.SetActive(true);
        }
        _ItemDataList.Clear();
        List<NeedItem> itemList = new List<NeedItem>();
        // Merges the rebirth returns of every selected role into one NeedItem list through
        // GameUtils.AddToNeedItemList, then turns each entry into an ItemData.
        for (int i = 0; i < m_nRebirthRoleDataList.Count; i++)
        {
            GameUtils.AddToNeedItemList(itemList, m_nRebirthRoleDataList[i].Value.Rebirth());
        }
        for (int i = 0; i < itemList.Count; i++)
        {
            ItemData itemData = ItemData.GetNewItemData(itemList[i].sid, null, itemList[i].NeedCount);
            _ItemDataList.Add(itemData);
        }
        ShowItemListPanel(panel, _ItemDataList);
        // Called here because the sure button's gray state depends on whether the selection is
        // empty.
        UpdateGold();
        Transform left = m_objWgt.transform.Find("left");
        Transform RootNode = left.Find("Root");
        Transform defaultBack = RootNode.Find("defaultBack");
        // defaultBack, which holds the picker button, shows only when the selection is empty, and
        // ShowRoleRoot below shows only when it is not, so one of the two is visible.
        defaultBack.gameObject.SetActive(m_nRebirthRoleDataList.Count.Equals(0));
        AorButton rolesllcuntBtn = defaultBack.Find("btn").GetComponent<AorButton>();
        GameUtils.JustAddOneButtonEvent(rolesllcuntBtn, delegate
        {
            // With no roles returned for PlayerCountry.None, the picker is not opened and a
            // floating message appears instead.
            var allItemQualityRoleDataList = BagManager.Inst.GetRoleDataByCountry(PlayerCountry.None);
            if (allItemQualityRoleDataList.Count.Equals(0))
            {
                PopViewManager.Instance.ShowFloatView(Lang.get("ArtificeViewController_8"));
            }
            else
            {
                // The picker receives the selection list and this callback; the quality list it
                // passes back is ignored and the panel is simply rebuilt.
                CallBack<List<ItemQuality>> call = delegate (List<ItemQuality> quality)
                {
                    UpdateData();
                };
                ShowWindowManager.Instance.OpenUI(Def.eWindowType.HeroRebirthView,
                    1
                    , call, m_nRebirthRoleDataList, 0);
            }
        });


        Transform ShowRoleRootNode = RootNode.Find("ShowRoleRoot");

        ShowRoleRootNode.gameObject.SetActive(!m_nRebirthRoleDataList.Count.Equals(0));
        AorButton canceBtn = ShowRoleRootNode.Find("cancelBtn").GetComponent<AorButton>();
        GameUtils.JustAddOneButtonEvent(canceBtn, delegate
        {
            // Cancel drops the whole selection, not a single role, then rebuilds.
            m_nRebirthRoleDataList.Clear();
            UpdateData();
        });
        if (m_nRebirthRoleDataList.Count > 0)
        {
            // Only the first selected role is drawn as a card.
            HeroView_Card heroView = new HeroView_Card(ShowRoleRootNode.Find("HeroWindow_Card").gameObject);
            heroView.OnShowRole(m_nRebirthRoleDataList[0].Value.baseConfig.id, m_nRebirthRoleDataList[0].Value.uid);
        }
    }

    /// <summary>
    /// Checks gold first, then that there is something to return, then optionally asks for
    /// confirmation before sending; without enough gold only the no-gold prompt shows.
    /// </summary>
    void OnBtnSureClick()
    {
        bool enough1 = PlayerModel.Inst.CheckCoinEnough(ResType.Res_Rmb, BagManager.Inst.GetRebirthCostGold(), false);
        if (enough1)
        {
            if (_ItemDataList.Count.Equals(0))
            {
                PopViewManager.Instance.ShowFloatView(Lang.get("ArtificeViewController_5"));
            }
            else
            {
                CallBack _call = delegate
                {

                    // Joins the selected uids with commas and drops the trailing one, e.g. uids 12
                    // and 34 give "12,34," and then "12,34".
                    StringBuilder roleUidBuilder = new StringBuilder();
                    for (var i = 0; i < m_nRebirthRoleDataList.Count; i++)
                    {
                        roleUidBuilder.Append(m_nRebirthRoleDataList[i].Value.uid);
                        roleUidBuilder.Append(",");
                    }
                    roleUidBuilder.Remove(roleUidBuilder.Length - 1, 1);

                    // Shown before the request; _handle hides it again.
                    m_parent.SetMaskShow(true);
                    GameNetBase.getNet<ArtificeNet>()
                        .RebirthCard(roleUidBuilder.ToString(),
                        delegate (ErlArray erlArray)
                        {
                            // Applies the server result: element 0 goes to the equipment bag,
                            // element 1 to the treasure bag and element 2 is parsed as rewards.
                            // The cost is then taken locally, and the selection is cleared and
                            // rebuilt.
                            Action _handle = delegate
                            {
                                m_parent.SetMaskShow(false);
                                GameUtils.ClearChildren(m_objWgt.transform.Find("left/Root/EffectRoot"));
                                ErlArray inhomogeneity_Equip = erlArray.Value[0] as ErlArray;
                                ErlArray inhomogeneity_Treasure = erlArray.Value[1] as ErlArray;
                                BagManager.Inst.AddBagInfo(ItemBagType.equipment, inhomogeneity_Equip);
                                BagManager.Inst.AddBagInfo(ItemBagType.treasure, inhomogeneity_Treasure);
                                ErlArray rewardArr = erlArray.Value[2] as ErlArray;

                                PlayerModel.Inst.UseCoinResource(ResType.Res_Rmb, BagManager.Inst.GetRebirthCostGold());

                                List<RoleData> tempRoleDataList = new List<RoleData>();
                                for (var i = 0; i < m_nRebirthRoleDataList.Count; i++)
                                {
                                    tempRoleDataList.Add(m_nRebirthRoleDataList[i].Value);
                                }
                                List<AwardData> awardList = PlayerModel.Inst.ParseAward(rewardArr, 2);
                                PopViewManager.Instance.ShowFloatView(Lang.get("ArtificeViewController_6"));
                                GetAwardManager.Instance.ShowGetAwardWindow(awardList);

                                m_nRebirthRoleDataList[0].Value.RebirthToDefault();
                                m_nRebirthRoleDataList.Clear();
                                UpdateData();
                            };
                            // The result is applied after 3 seconds while the effect plays, or
                            // earlier when the mask is clicked; the click path removes the timer
                            // first so the pending timer does not run _handle a second time.
                            TimerManager.AddTimer(3f, _handle, true);
                            m_parent.SetMaskClickEvent(delegate
                            {
                                TimerManager.RemoveTimer(_handle);
                                _handle();
                            });
                            GameUtils.ShowEffect("Effect/Ui_effect/wujiangchongsheng_effect/wujiangchongsheng_effect", 5f, m_objWgt.transform.Find("left/Root/EffectRoot"), false, true);
                        }, delegate
                        {
                            m_parent.SetMaskShow(true);
                        });
                };
                // GetHashCode on an enum gives its underlying value, so Quality is compared
                // numerically with purple. A first role above stage 5 or at purple or higher gets
                // a confirm dialog first; any other selection is sent at once.
                if (m_nRebirthRoleDataList[0].Value.Stage > 5 || m_nRebirthRoleDataList[0].Value.Quality >= ItemQuality.purple.GetHashCode())
                {
                    PopViewManager.Instance.ShowConfirmView(Lang.get("ArtificeViewController_7"), Lang.get("Common_Title"), "", delegate (object[] args)
                    {
                        _call();
                    });
                }
                else
                {
                    _call();
                }
            }
        }
        else
        {
            GameUtils.ShowNoEnoughRmb();
        }
    }
    /// <summary>
    /// Shows the cost in a gold colour when affordable and in red when not, and sets the sure
    /// button's gray state to match.
    /// </summary>
    public void UpdateGold()
    {
        bool enough1 = PlayerModel.Inst.CheckCoinEnough(ResType.Res_Rmb, BagManager.Inst.GetRebirthCostGold(), false);
        // Reset first, so the button ends disabled unless the affordable branch enables it.
        _BtnSure.SetGrayWithInteractable(false);
        if (enough1)
        {
            _rmbText.text = ColorTools.HandlerTextAddColor(new Color(1f, 0.894f, 0.388f), BagManager.Inst.GetRebirthCostGold().ToString());
            // Affordable: grayed and non-interactive only while no role is selected.
            _BtnSure.SetGrayWithInteractable(m_nRebirthRoleDataList.Count.Equals(0));
        }
        else
        {
            _rmbText.text = ColorTools.HandlerTextAddColor(Color.red, BagManager.Inst.GetRebirthCostGold().ToString());
            // Not affordable: grayed whatever the selection.
            _BtnSure.SetGray(true);
        }
    }

    public void Hide()
    {
        m_objWgt.SetActive(false);
    }

    /// <summary>
    /// Points the scroll list on the panel's parent at the given list; it builds cells from the
    /// BagItem prefab and calls RefreshItem for each index.
    /// </summary>
    void ShowItemListPanel(Transform panel, List<ItemData> list)
    {

        m_nowDataList = list;
        MyScrollList sl = panel.parent.GetComponent<MyScrollList>();
        sl.StartUpdataDragInfo(m_nowDataList.Count, RefreshItem, "TSUprefabs/Common/Items/BagItem");

    }

    /// <summary>
    /// Cells are reused, so the icon is cleared before SetData and the name background is hidden on
    /// every refresh.
    /// </summary>
    void RefreshItem(Transform t, int index)
    {
        ItemPref item = t.GetComponent<ItemPref>();
        item.SetIcon("");
        item.SetData(m_nowDataList[index]);
        t.Find("nameBG").gameObject.SetActive(false);
    }
}
