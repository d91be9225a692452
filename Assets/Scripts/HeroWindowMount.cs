/*
 * Runs the mount tab of a hero window. It shows the current role's mount with its equipment slots,
 * level bar, attribute buttons and skill, and lets the player feed experience items to the mount.
 * OnShowRole loads the role and mount from the bag and then calls the refresh methods in order;
 * the global events for role level-up, mount change and mount equipment change re-run that path.
 * Each experience item use changes the mount data locally and is counted in m_costDic. upExp sends
 * the counted items to the server in one batch when ten have piled up, the mount hits max level,
 * the role is reshown, a slot is tapped, or the panel exits. m_ExpAccessing blocks further use
 * while a batch is in flight.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using YoukiaCore;
using YoukiaUnity;
using YoukiaUnity.App;
using YoukiaUnity.GUI.AorUI.Core;

/// <summary>
/// Child panel of HeroWindowController. The constructor registers four global event handlers, and
/// OnExit removes them.
/// </summary>
internal class HeroWindowMount : HeroChildPanel
{
    /// <summary>
    /// Root object that every widget lookup in this class goes through. OnExit sets it to null.
    /// </summary>
    private GameObject m_objWgt;

    private HeroWindowController m_parent;

    /// <summary>
    /// One ItemPref per equipment slot. List index i holds the slot for part value i + 1.
    /// </summary>
    private List<ItemPref> m_ItemPrefList;

    /// <summary>
    /// Red point widgets in the same slot order as m_ItemPrefList.
    /// </summary>
    private List<RedPointPref> m_kRedPointList = new List<RedPointPref>();

    private RedPointPref m_kRedPoint_Replace;

    /// <summary>
    /// Open state of the experience item panel. Each ShowAddEXPPanel call flips it.
    /// </summary>
    private bool m_showAddEXPPanel;

    private Text _mountName;

    private AorButton _btnReplace;

    private AorButton _btnAdd;

    /// <summary>
    /// Equipment response widget. OnShowRole hides it each time.
    /// </summary>
    private HeroView_EquipResponse m_kEquipResponse;

    private RoleData m_RoleData;

    private MountData m_MountData;

    /// <summary>
    /// Mount model instance being displayed. refreshEquipment destroys it before loading a new one.
    /// </summary>
    private GameObject m_mountModel;

    /// <summary>
    /// Pending experience item use since the last upExp, keyed by item config id, with the number
    /// used as the value. upExp clears it after building the request, and TickOut clears it without
    /// sending.
    /// </summary>
    private Dictionary<long, int> m_costDic = new Dictionary<long, int>();

    private Transform m_EquipListRoot;

    private RawImage m_mountImage;

    /// <summary>
    /// Holder that renders m_mountModel into m_mountImage. It is loaded on the first mount display
    /// and reused afterwards.
    /// </summary>
    private ObjectModelView m_ObjectModelView;

    /// <summary>
    /// Fighting value snapshot. UpdateView subtracts it from the current value to show the gain.
    /// </summary>
    private int m_oldFighting;

    /// <summary>
    /// Total number of pending items, across all kinds, at which UseExpProp flushes the batch
    /// through upExp.
    /// </summary>
    private int m_DomainThreshold = 10;

    /// <summary>
    /// Slider fraction from the previous refreshLevel. Comparing against it decides whether the bar
    /// fills straight up or wraps around.
    /// </summary>
    private float m_lastExpValue;

    /// <summary>
    /// True from the start of upExp until its server callback runs. While set, UseExpProp ignores
    /// taps.
    /// </summary>
    private bool m_ExpAccessing;

    /// <summary>
    /// Time of the last warning float. A new warning shows only when the difference from this value
    /// exceeds 1.
    /// </summary>
    private long m_useExpTime;

    /// <summary>
    /// Binds one ItemPref and red point to each numbered child under Equip/EquipList. The loop runs
    /// from part 1 up to, but not including, MountEquipPart.end, using the enum's underlying value
    /// as the bound; if end were 5, slots "1" to "4" would fill list indexes 0 to 3.
    /// </summary>
    public HeroWindowMount(GameObject obj, HeroWindowController parent)
    {
        this.m_objWgt = obj;
        this.m_parent = parent;
        this.m_EquipListRoot = this.m_objWgt.transform.Find("Equip/EquipList");
        this.m_ItemPrefList = new List<ItemPref>();
        for (int i = 1; i < MountEquipPart.end.GetHashCode(); i++)
        {
            int index = i;
            ItemPref itemPref = GameUtils.GetChild<ItemPref>(this.m_objWgt.transform, "Equip/EquipList/" + index, true);
            RedPointPref redPoint = GameUtils.GetChild<RedPointPref>(this.m_objWgt.transform, "Equip/EquipList/" + index + "/RedPointPref", true);
            this.m_kRedPointList.Add(redPoint);
            GameUtils.SetTargetScale(itemPref.transform, Vector3.one * 0.9f);
            this.m_ItemPrefList.Add(itemPref);
        }
        GameObject responseObj = GameUtils.GetChild(this.m_objWgt, "Equip/Response", true);
        this.m_kEquipResponse = new HeroView_EquipResponse(responseObj);
        // OnExit removes these with delegates built from the same methods, which compare equal, so
        // both lists must stay in step.
        YKApplication.Instance.GlobalEvent.AddEvent(eName.OnTickOut, new EventCallBack(this.TickOut), false, false);
        YKApplication.Instance.GlobalEvent.AddEvent(eName.RoleLevelUp, new EventCallBack(this.UpdateView), false, false);
        YKApplication.Instance.GlobalEvent.AddEvent(eName.RoleMountUpdate, new EventCallBack(this.RoleMountUpdate), false, false);
        YKApplication.Instance.GlobalEvent.AddEvent(eName.MountEquipUpdate, new EventCallBack(this.MountEquipUpdate), false, false);
    }

    /// <summary>
    /// RoleLevelUp handler. When args[1] equals the current mount's uid, it opens the fighting tip
    /// with the gain since the last snapshot. It then resets the snapshot and animates the level
    /// bar rather than setting it.
    /// </summary>
    public void UpdateView(params object[] args)
    {
        if (args != null && args.Length > 1 && this.m_MountData != null && (args[1] as string).Equals(this.m_MountData.uid))
        {
            ShowWindowManager.Instance.OpenUI(Def.eWindowType.FightingTipWindow, new object[]
            {
                this.m_RoleData.Fighting - this.m_oldFighting,
                true
            });
        }
        this.m_oldFighting = this.m_RoleData.Fighting;
        this.refreshLevel(false);
    }

    /// <summary>
    /// Reloads the whole panel for the same role so that a mount change shows up.
    /// </summary>
    public void RoleMountUpdate(params object[] args)
    {
        this.OnShowRole(this.m_RoleData.sid, this.m_RoleData.uid);
    }

    /// <summary>
    /// Reloads the whole panel for the same role so that new equipment shows up in the slots.
    /// </summary>
    public void MountEquipUpdate(params object[] args)
    {
        this.OnShowRole(this.m_RoleData.sid, this.m_RoleData.uid);
    }

    /// <summary>
    /// Toggles the experience item panel. Opening it lists one entry per role_Exp item config and
    /// slides the panel down by its own height. Closing slides it back and clears it after the 0.2
    /// s slide.
    /// </summary>
    private void ShowAddEXPPanel()
    {
        this.m_showAddEXPPanel = !this.m_showAddEXPPanel;
        Text btnText = this.m_objWgt.transform.Find("Attr/Level/Btn_LevelUp/Text").GetComponent<Text>();
        btnText.text = Lang.get("Common_Upgrade", new object[0]);
        Transform root = this.m_objWgt.transform.Find("AddEXPPanel");
        AorButton btnMask = root.Find("mask").GetComponent<AorButton>();
        // A tap on the mask calls this method again, which flips the flag back and so closes the
        // panel.
        GameUtils.JustAddOneButtonEvent(btnMask, delegate
        {
            this.ShowAddEXPPanel();
        });
        Transform panel = root.Find("Panel/root");
        Transform gridRoot = panel.Find("ListPanel/Grid");
        // The grid is emptied, any pending close timer is removed and the running tween is killed
        // before either branch runs. Without this, a quick reopen could be hidden or cleared by
        // the earlier close.
        GameUtils.ClearChildren(gridRoot);
        TimerManager.RemoveTimer(new System.Action(this.delayHandleAddEXPPanel));
        panel.DOKill(false);
        float during = 0.2f;
        if (this.m_showAddEXPPanel)
        {
            root.gameObject.SetActive(true);
            List<ItemConfig> itemConfigListByChildType = BagManager.GetItemConfigListByChildType<ItemConfig>(new ItemChildType[]
            {
                ItemChildType.role_Exp
            });
            List<ItemData> _ItemDataList = new List<ItemData>();
            for (int i = 0; i < itemConfigListByChildType.Count; i++)
            {
                ItemData itemDataBySid = BagManager.Inst.GetItemDataBySid(itemConfigListByChildType[i].id);
                // Items the bag lacks still get an entry with count 0, so every experience item
                // kind is listed and unowned ones show the gray mask.
                ItemData newItemData = ItemData.GetNewItemData(itemConfigListByChildType[i].id, null, (itemDataBySid != null) ? itemDataBySid.count : 0);
                _ItemDataList.Add(newItemData);
            }
            for (int j = 0; j < _ItemDataList.Count; j++)
            {
                // _index and _itemdata are per-iteration copies, so each asynchronously loaded
                // ItemPref binds to its own entry.
                int _index = j;
                ItemData _itemdata = _ItemDataList[_index];
                ItemPref.LoadPref(delegate(GameObject go)
                {
                    if (this == null)
                    {
                        return;
                    }
                    go.transform.localScale = Vector3.one;
                    ItemPref _ItemPref = go.GetComponent<ItemPref>();
                    _ItemPref.SetData(_ItemDataList[_index], false, false);
                    _ItemPref.UpdateCount(_ItemDataList[_index]);
                    _ItemPref.ShowCount(true);
                    _ItemPref.ShowName(true, false, null);
                    // UseExpProp decrements _itemdata.count when it consumes an item, so the mask
                    // check after the call reflects the new count.
                    _ItemPref.SetClick(delegate(GameObject _go)
                    {
                        this.UseExpProp(_ItemPref, _itemdata);
                        if (_itemdata.count > 0)
                        {
                            _ItemPref.ShowGaryMask(false);
                        }
                        else
                        {
                            _ItemPref.ShowGaryMask(true);
                        }
                    }, true);
                    if (_itemdata.count > 0)
                    {
                        _ItemPref.ShowGaryMask(false);
                    }
                    else
                    {
                        _ItemPref.ShowGaryMask(true);
                    }
                    // A long press goes through the same UseExpProp path as a tap, including its
                    // m_ExpAccessing and level checks.
                    _ItemPref.SetLongPress(delegate
                    {
                        this.UseExpProp(_ItemPref, _itemdata);
                    });
                }, gridRoot, ItemPref.ItemPrefType.prop);
            }
            // The target is the negative panel height. With a height of 300 the panel starts at
            // local zero and moves to y = -300 over 0.2 s.
            float h = (panel as RectTransform).sizeDelta.y * -1f;
            panel.localPosition = Vector3.zero;
            panel.DOLocalMoveY(h, during, false);
        }
        else
        {
            panel.DOLocalMoveY(0f, during, false);
            // Deactivation and clearing wait for the slide back, so the panel stays visible while
            // it moves.
            TimerManager.AddTimer(during, new System.Action(this.delayHandleAddEXPPanel), true, false, 0);
        }
    }

    /// <summary>
    /// Timer callback from the closing branch of ShowAddEXPPanel. It hides the panel root and
    /// empties the item grid.
    /// </summary>
    private void delayHandleAddEXPPanel()
    {
        Transform root = this.m_objWgt.transform.Find("AddEXPPanel");
        Transform panel = root.Find("Panel/root");
        Transform gridRoot = panel.Find("ListPanel/Grid");
        root.gameObject.SetActive(false);
        GameUtils.ClearChildren(gridRoot);
    }

    /// <summary>
    /// Entry point for showing a role. upExp runs first so that pending items are sent against the
    /// old m_MountData before it is replaced. On the first call the dictionary is empty, so the
    /// null mount is never read. The refreshes then run with isInit true, so the level bar jumps to
    /// its value.
    /// </summary>
    public void OnShowRole(long sid, string uid)
    {
        this.upExp(null);
        this.m_RoleData = BagManager.Inst.GetRoleDataByUid(uid);
        this.m_MountData = this.m_RoleData.CurrentMountData;
        this.m_oldFighting = this.m_RoleData.Fighting;
        this.refreshEquipment();
        this.refreshLevel(true);
        this.refreshAttrInfo();
        this.refreshSkill();
        this.m_kEquipResponse.Hide();
    }

    /// <summary>
    /// Shows the panel and puts it back at its parent's local origin.
    /// </summary>
    public override void ShowWgt()
    {
        this.m_objWgt.SetActive(true);
        this.m_objWgt.transform.localPosition = new Vector3(0f, 0f, 0f);
    }

    public override void HideWgt()
    {
        this.m_objWgt.SetActive(false);
    }

    /// <summary>
    /// Removes the four event handlers and flushes pending experience items. It then destroys the
    /// model view and drops the widget references.
    /// </summary>
    public override void OnExit()
    {
        Log.Warning(new string[]
        {
            "HeroView_Mount Exit~~~~"
        });
        YKApplication.Instance.GlobalEvent.RemoveEvent(eName.OnTickOut, new EventCallBack(this.TickOut));
        YKApplication.Instance.GlobalEvent.RemoveEvent(eName.RoleLevelUp, new EventCallBack(this.UpdateView));
        YKApplication.Instance.GlobalEvent.RemoveEvent(eName.RoleMountUpdate, new EventCallBack(this.RoleMountUpdate));
        YKApplication.Instance.GlobalEvent.RemoveEvent(eName.MountEquipUpdate, new EventCallBack(this.MountEquipUpdate));
        this.upExp(null);
        if (null != this.m_ObjectModelView)
        {
            UnityEngine.Object.Destroy(this.m_ObjectModelView.gameObject);
        }
        this.m_objWgt = null;
        this.m_mountImage = null;
    }

    /// <summary>
    /// Uses one experience item. If the mount is held by a level limit, it shows which UserConfig
    /// entry lifts the limit instead. Otherwise it applies the item's experience locally, removes
    /// one from the bag and queues it for upExp.
    /// </summary>
    private void UseExpProp(ItemPref itemPref, ItemData data)
    {
        if (this.m_ExpAccessing)
        {
            return;
        }
        if (!this.m_MountData.IsReachedMaxLevel && this.m_MountData.IsLevelLimit)
        {
            UserConfig userConfig = null;
            UserConfig[] configDic = ConfigManager.Instance.GetConfigDic<UserConfig>();
            // Picks the first entry whose LevelLimit exceeds the mount level. With limits 10, 20,
            // 30 and mount level 15, the entry with limit 20 is chosen.
            for (int i = 0; i < configDic.Length; i++)
            {
                if (configDic[i].LevelLimit > this.m_MountData.Lv)
                {
                    userConfig = configDic[i];
                    break;
                }
            }
            PopViewManager.Instance.ShowFloatView(string.Concat(new object[]
            {
                Lang.get("HeroWindowInfo_1", new object[0]),
                userConfig.id,
                Lang.get("HeroWindowInfo_2", new object[0]),
                Lang.get("BuildingUpgrade_LV1", new object[0]),
                userConfig.LevelLimit
            }), 0.5f, 0f, false);
        }
        else
        {
            if (data.count > 0)
            {
                if (!this.m_MountData.IsReachedMaxLevel)
                {
                    // Counts uses per item config id. Two taps on the same item leave a value of 2
                    // under its id.
                    if (!this.m_costDic.ContainsKey(data.baseData.id))
                    {
                        this.m_costDic.Add(data.baseData.id, 1);
                    }
                    else
                    {
                        int costNum = this.m_costDic[data.baseData.id];
                        costNum++;
                        this.m_costDic[data.baseData.id] = costNum;
                    }
                    // The experience gain is the first value of the item's propValue table.
                    int add = GameUtils.Str2Int(data.baseData.propValue[0][0]);
                    // newExp is computed before the property is assigned. If the stored Exp ends
                    // up different from the plain sum, the difference is added to ExpExtra; for
                    // example, Exp 950 plus 100 stored as 1000 adds 50.
                    long newExp = this.m_MountData.Exp + (long)add;
                    this.m_MountData.Exp += (long)add;
                    if (newExp != this.m_MountData.Exp)
                    {
                        this.m_MountData.ExpExtra += newExp - this.m_MountData.Exp;
                    }
                    // Changes the local entry, the bag and the displayed count together.
                    // MountExpUpdate then tells listeners the experience changed before the server
                    // confirms it.
                    data.count--;
                    GameAudioManager.Inst.PlaySoundWithConfigID(23L);
                    BagManager.Inst.RemoveItemData(data, 1, true);
                    itemPref.UpdateCount(data);
                    YKApplication.Instance.GlobalEvent.DispatchEvent(eName.MountExpUpdate, new object[0]);
                    // Sums the pending counts over all item kinds. Six of one item and four of
                    // another give 10, which reaches m_DomainThreshold.
                    int consume = 0;
                    int count = this.m_costDic.Count;
                    int[] values = new int[count];
                    this.m_costDic.Values.CopyTo(values, 0);
                    for (int j = 0; j < count; j++)
                    {
                        consume += values[j];
                    }
                    // Flushing at max level ensures no uses stay queued once further items are
                    // refused.
                    if (consume >= this.m_DomainThreshold || this.m_MountData.IsReachedMaxLevel)
                    {
                        this.upExp(null);
                    }
                }
                else
                {
                    // At max level the item is not consumed, and the warning is throttled through
                    // m_useExpTime.
                    long nowUnixTime = TimeKit.GetNowUnixTime();
                    if (nowUnixTime - this.m_useExpTime > 1L)
                    {
                        PopViewManager.Instance.ShowFloatView(Lang.get("HeroView_HeroReachMaxLevel", new object[0]), 0.5f, 0f, false);
                        this.m_useExpTime = TimeKit.GetNowUnixTime();
                    }
                }
            }
            else
            {
                // With no items left the tap only shows the throttled not-enough-items warning.
                long nowUnixTime = TimeKit.GetNowUnixTime();
                if (nowUnixTime - this.m_useExpTime > 1L)
                {
                    PopViewManager.Instance.ShowFloatView(Lang.get("HeroView_NotItem", new object[]
                    {
                        data.baseData.name
                    }), 0.5f, 0f, false);
                    this.m_useExpTime = TimeKit.GetNowUnixTime();
                }
            }
            // Grays the slot as soon as its local count reaches zero.
            if (data.count.Equals(0))
            {
                itemPref.SetItemGray(true);
            }
        }
    }

    /// <summary>
    /// Public wrapper that flushes pending experience items with no callback.
    /// </summary>
    public void UpExp()
    {
        this.upExp(null);
    }

    /// <summary>
    /// Sends all pending experience item uses as one request and then runs callBack. The request
    /// string alternates id and count; {1001: 3, 1002: 2} becomes "1001,3,1002,2" after the
    /// trailing comma is trimmed.
    /// </summary>
    private void upExp(CallBack callBack = null)
    {
        this.m_ExpAccessing = true;
        string uses = "";
        int[] values = new int[this.m_costDic.Count];
        this.m_costDic.Values.CopyTo(values, 0);
        List<ItemData> items = new List<ItemData>();
        foreach (KeyValuePair<long, int> current in this.m_costDic)
        {
            uses += current.Key.ToString();
            uses += ",";
            uses = uses + current.Value.ToString();
            uses += ",";
            items.Add(ItemData.GetNewItemData(current.Key, null, current.Value));
        }
        uses = uses.TrimEnd(new char[]
        {
            ','
        });
        // The dictionary is cleared before the request goes out, so the next batch starts from
        // zero.
        this.m_costDic.Clear();
        // With nothing pending, no request is made, and the flag and callback are handled at once.
        // Slot clicks therefore still open their panel.
        if (!string.IsNullOrEmpty(uses))
        {
            GameNetBase.getNet<MountNet>().UPExp(this.m_MountData.uid, uses, delegate
            {
                this.m_ExpAccessing = false;
                if (callBack != null)
                {
                    callBack();
                }
            });
        }
        else
        {
            this.m_ExpAccessing = false;
            if (callBack != null)
            {
                callBack();
            }
        }
    }

    /// <summary>
    /// On the OnTickOut event, pending uses are discarded without being sent.
    /// </summary>
    private void TickOut(params object[] args)
    {
        this.m_costDic.Clear();
    }

    /// <summary>
    /// Rebuilds the equipment area. With no mount, slots are emptied and the add button is shown.
    /// With a mount, each slot shows the equipped item whose config part matches, and the mount
    /// model is loaded and rendered into the RawImage.
    /// </summary>
    private void refreshEquipment()
    {
        Transform equipRoot = this.m_objWgt.transform.Find("Equip");
        this._mountName = equipRoot.Find("center/Text").GetComponent<Text>();
        this._btnReplace = equipRoot.Find("center/btnReplace").GetComponent<AorButton>();
        AorButton emboitementBtn = equipRoot.Find("center/btnEmboitement").GetComponent<AorButton>();
        this._btnAdd = equipRoot.Find("center/btnAdd").GetComponent<AorButton>();
        this.m_mountImage = equipRoot.Find("center/image").GetComponent<RawImage>();
        // The previous model is destroyed right away, so the asynchronous load below never leaves
        // two models in the view.
        if (null != this.m_mountModel)
        {
            UnityEngine.Object.DestroyImmediate(this.m_mountModel.gameObject);
        }
        if (this.m_MountData == null)
        {
            GameUtils.JustAddOneButtonEvent(this._btnAdd, new UnityAction(this.btnAdd));
            for (int i = 0; i < this.m_ItemPrefList.Count; i++)
            {
                MountEquipData data = null;
                this.m_ItemPrefList[i].SetData(data, false, false);
                this.m_ItemPrefList[i].transform.Find("TypeBack").gameObject.SetActive(true);
                this.m_ItemPrefList[i].SetClick(delegate(GameObject go)
                {
                }, true);
            }
            // Unity's overloaded == makes a destroyed view compare equal to null, so the next
            // mount display loads a fresh holder.
            if (null != this.m_ObjectModelView)
            {
                UnityEngine.Object.DestroyImmediate(this.m_ObjectModelView.gameObject);
            }
            this.m_mountImage.gameObject.SetActive(false);
            this._btnAdd.gameObject.SetActive(true);
            this._btnReplace.gameObject.SetActive(false);
            this._mountName.text = Lang.get("HeroWindowMount_1", new object[0]);
        }
        else
        {
            this._btnAdd.gameObject.SetActive(false);
            List<long[]> equipList = this.m_MountData.EquipList;
            // Uses the same 1-based slot range as the constructor. index - 1 maps a part number to
            // its list entry.
            for (int i = 1; i < MountEquipPart.end.GetHashCode(); i++)
            {
                int index = i;
                ItemPref itemPref = this.m_ItemPrefList[index - 1];
                MountEquipData data = null;
                itemPref.SetData(data, false, false);
                itemPref.transform.Find("TypeBack").gameObject.SetActive(true);
                // A slot tap first flushes pending experience items. It then offers bag equipment
                // whose config part equals this slot, or shows a tip if there is none. Choosing an
                // item reloads the panel.
                itemPref.SetClick(delegate(GameObject go)
                {
                    this.upExp(delegate
                    {
                        List<ItemData> allList = BagManager.Inst.GetBag(ItemBagType.mount_equipment).GetAllList;
                        List<ItemData> list = allList.FindAll((ItemData equ) => equ != null && ((MountEquipData)equ).GetBaseData<MountEquipConfig>().equipPart == index);
                        if (allList != null && list.Count > 0)
                        {
                            MountEquipData old = this.m_MountData.FindEquipmentWithPart((MountEquipPart)index);
                            MountEquipModel.Inst.OpenPanel(list, this.m_MountData, old, delegate(MountEquipData item)
                            {
                                this.OnShowRole(this.m_RoleData.sid, this.m_RoleData.uid);
                            });
                        }
                        else
                        {
                            PopViewManager.Instance.ShowFloatView(Lang.get("Tips_NotAvailabeEquip", new object[0]), 0.5f, 0f, false);
                        }
                    });
                }, true);
                // Each EquipList entry holds the config id, then a uid, then an integer used as
                // the third MountEquipData argument. The first entry whose part matches the slot
                // fills it and ends the search.
                for (int j = 0; j < equipList.Count; j++)
                {
                    MountEquipConfig equipConfig = ConfigManager.Instance.GetConfigFromDic<MountEquipConfig>(equipList[j][0], null);
                    int equipPart = equipConfig.equipPart;
                    if (equipPart.Equals(index))
                    {
                        data = new MountEquipData(equipList[j][0], equipList[j][1].ToString(), (int)equipList[j][2], 1);
                        itemPref.SetData(data, false, false);
                        itemPref.transform.Find("TypeBack").gameObject.SetActive(false);
                        break;
                    }
                }
            }
            GameUtils.JustAddOneButtonEvent(emboitementBtn, new UnityAction(this.btnEmboitement));
            GameUtils.JustAddOneButtonEvent(this._btnReplace, new UnityAction(this.btnReplace));
            this.m_mountImage.gameObject.SetActive(true);
            this._btnAdd.gameObject.SetActive(false);
            this._btnReplace.gameObject.SetActive(true);
            this._mountName.text = ColorTools.HandlerTextAddColor(GameUtils.GetColorByQuality(this.m_MountData.baseConfig.quality), this.m_MountData.baseConfig.name);
            // The model loads asynchronously. If the result is null nothing is shown, and the idle
            // animation starts once the model arrives.
            AorUIAssetLoader.LoadPrefabFromPool(this.m_MountData.baseConfig.model, delegate(GameObject mount)
            {
                if (this == null && null != mount)
                {
                    UnityEngine.Object.Destroy(mount);
                    return;
                }
                if (null == mount)
                {
                    return;
                }
                this.m_mountModel = mount;
                Animation animation = this.m_mountModel.GetComponent<Animation>();
                animation.Play("idle");
                if (null == this.m_ObjectModelView)
                {
                    AorUIAssetLoader.LoadPrefabFromPool("TSUprefabs/Common/Model/ObjectModel", delegate(GameObject obj)
                    {
                        if (this == null && null != obj)
                        {
                            UnityEngine.Object.Destroy(obj);
                            return;
                        }
                        if (null == obj)
                        {
                            return;
                        }
                        // The shared model holder is parked at y 99999, away from the scene.
                        GameUtils.SetTargetPosition(obj.transform, new Vector3(0f, 99999f, 0f));
                        this.m_ObjectModelView = obj.GetComponent<ObjectModelView>();
                        // The component is added when the pooled prefab lacks it, so
                        // m_ObjectModelView is set whenever obj is not null.
                        if (null == this.m_ObjectModelView)
                        {
                            this.m_ObjectModelView = obj.AddComponent<ObjectModelView>();
                        }
                        this.m_ObjectModelView.Show(this.m_mountModel, this.m_mountImage, null);
                        GameUtils.SetTargetPosition(this.m_mountModel.transform, new Vector3(0f, -0.5f, 0f));
                        GameUtils.SetTargetRotation(this.m_mountModel.transform, new Vector3(0f, -150f, 0f));
                    });
                }
                else
                {
                    this.m_ObjectModelView.Show(this.m_mountModel, this.m_mountImage, null);
                    GameUtils.SetTargetPosition(this.m_mountModel.transform, new Vector3(0f, -0.5f, 0f));
                    GameUtils.SetTargetRotation(this.m_mountModel.transform, new Vector3(0f, -150f, 0f));
                }
            });
        }
    }

    /// <summary>
    /// Updates the level label, the experience text and the slider. Exp is treated as cumulative:
    /// the previous level's config Exp is subtracted. At level 3 with configs 2 and 3 at 300 and
    /// 700 and Exp 500, the text reads "200/400" and the fraction is 0.5.
    /// </summary>
    private void refreshLevel(bool isInit = false)
    {
        Transform levelRoot = this.m_objWgt.transform.Find("Attr/Level");
        float targetValue = 0f;
        Slider _expSlider = this.m_objWgt.transform.Find("Attr/Level/Sld_Exp").GetComponent<Slider>();
        Text expText = this.m_objWgt.transform.Find("Attr/Level/Sld_Exp/Lbl_Exp").GetComponent<Text>();
        Text levelText = this.m_objWgt.transform.Find("Attr/Level/Lbl_Level").GetComponent<Text>();
        AorButton levelUpBtn = levelRoot.Find("Btn_LevelUp").GetComponent<AorButton>();
        if (this.m_MountData == null)
        {
            _expSlider.value = targetValue;
            expText.text = string.Empty;
            levelText.text = string.Empty;
        }
        else
        {
            long oldLvExp = 0L;
            MountExpConfig lvConfig;
            if (this.m_MountData.Lv > 1)
            {
                MountExpConfig oldLvConfig = ConfigManager.Instance.GetConfigFromDic<MountExpConfig>((long)(this.m_MountData.Lv - 1), null);
                oldLvExp = oldLvConfig.Exp;
            }
            lvConfig = ConfigManager.Instance.GetConfigFromDic<MountExpConfig>((long)this.m_MountData.Lv, null);
            expText.text = this.m_MountData.Exp - oldLvExp + "/" + (lvConfig.Exp - oldLvExp);
            targetValue = (float)(this.m_MountData.Exp - oldLvExp) / (float)(lvConfig.Exp - oldLvExp);
            // On init the slider is set directly. Later calls animate it.
            if (isInit)
            {
                _expSlider.value = targetValue;
            }
            else
            {
                // An unchanged fraction returns here, before the level text and button below are
                // updated.
                if (targetValue == this.m_lastExpValue)
                {
                    return;
                }
                // A lower fraction than before is taken as a level-up. The bar fills to 1 over 0.5
                // s, resets to 0, and then fills to the new fraction.
                if (targetValue < this.m_lastExpValue)
                {
                    _expSlider.DOKill(false);
                    _expSlider.DOValue(1f, 0.5f, false).OnComplete(delegate
                    {
                        _expSlider.value = 0f;
                        _expSlider.DOValue(targetValue, 0.5f, false);
                    });
                }
                else
                {
                    _expSlider.DOKill(false);
                    _expSlider.DOValue(targetValue, 0.5f, false);
                }
            }
            this.m_lastExpValue = targetValue;
            levelText.text = Lang.get("BuildingUpgrade_LV1", new object[0]) + this.m_MountData.Lv.ToString();
            // Below level 20 the button runs btnLevelUp. At 20 or above it is grayed and only
            // shows the max-level tip.
            if (this.m_MountData.Lv < 20)
            {
                levelUpBtn.SetGray(false);
                GameUtils.JustAddOneButtonEvent(levelUpBtn, new UnityAction(this.btnLevelUp));
            }
            else
            {
                levelUpBtn.SetGray(true);
                GameUtils.JustAddOneButtonEvent(levelUpBtn, delegate
                {
                    PopViewManager.Instance.ShowFloatView(Lang.get("HeroView_HeroReachMaxLevel", new object[0]), 0.5f, 0f, false);
                });
            }
        }
    }

    /// <summary>
    /// With no mount the attribute text is blanked. Otherwise the attribute and biography
    /// description buttons are bound.
    /// </summary>
    private void refreshAttrInfo()
    {
        Transform attrInfoRoot = this.m_objWgt.transform.Find("Attr/AttrInfo");
        Text infoText = attrInfoRoot.Find("Text").GetComponent<Text>();
        if (this.m_MountData == null)
        {
            infoText.text = string.Empty;
        }
        else
        {
            AorButton attrDesBtn = attrInfoRoot.Find("btnAttrDes").GetComponent<AorButton>();
            AorButton biographyDesBtn = attrInfoRoot.Find("btnBiographyDes").GetComponent<AorButton>();
            GameUtils.JustAddOneButtonEvent(attrDesBtn, new UnityAction(this.btnAttrDes));
            GameUtils.JustAddOneButtonEvent(biographyDesBtn, new UnityAction(this.btnBiographyDes));
        }
    }

    /// <summary>
    /// Shows the mount's first configured skill. The description picks parameters at index SkillLv
    /// - 1, so skill level 1 reads index 0. If the config is missing, the texts keep their previous
    /// values.
    /// </summary>
    private void refreshSkill()
    {
        Text nameText = this.m_objWgt.transform.Find("Attr/Skill/Title/Text").GetComponent<Text>();
        Text levelText = this.m_objWgt.transform.Find("Attr/Skill/skillLevel").GetComponent<Text>();
        Text descText = this.m_objWgt.transform.Find("Attr/Skill/desc").GetComponent<Text>();
        if (this.m_MountData == null)
        {
            nameText.text = string.Empty;
            levelText.text = string.Empty;
            descText.text = Lang.get("HeroWindowMount_2", new object[0]);
        }
        else
        {
            MountSkillConfig skillConfig = ConfigManager.Instance.GetConfigFromDic<MountSkillConfig>(this.m_MountData.baseConfig.skills[0], null);
            if (skillConfig != null)
            {
                nameText.text = skillConfig.name;
                levelText.text = Lang.get("BuildingUpgrade_LV1", new object[0]) + this.m_MountData.SkillLv.ToString();
                descText.text = GameUtils.GetDescWithParameterArray(skillConfig.describe, this.m_MountData.SkillLv - 1, skillConfig.ParameterArray);
            }
        }
    }

    /// <summary>
    /// Opens MountWindow with the mount bag items, the role and its current mount.
    /// </summary>
    private void btnReplace()
    {
        ShowWindowManager.Instance.OpenUIWindow(Def.eWindowType.MountWindow, null, new object[]
        {
            BagManager.Inst.GetItemListWithBagType(ItemBagType.mount),
            this.m_RoleData,
            this.m_RoleData.CurrentMountData
        });
    }

    private void btnEmboitement()
    {
    }

    /// <summary>
    /// Opens MountWindow with the mount bag items and the role, passing null where btnReplace
    /// passes the current mount.
    /// </summary>
    private void btnAdd()
    {
        ShowWindowManager.Instance.OpenUIWindow(Def.eWindowType.MountWindow, null, new object[]
        {
            BagManager.Inst.GetItemListWithBagType(ItemBagType.mount),
            this.m_RoleData,
            null
        });
    }

    /// <summary>
    /// Applies the same level-limit check and message as UseExpProp. Otherwise it toggles the
    /// experience item panel.
    /// </summary>
    private void btnLevelUp()
    {
        if (!this.m_MountData.IsReachedMaxLevel && this.m_MountData.IsLevelLimit)
        {
            UserConfig userConfig = null;
            UserConfig[] configDic = ConfigManager.Instance.GetConfigDic<UserConfig>();
            for (int i = 0; i < configDic.Length; i++)
            {
                if (configDic[i].LevelLimit > this.m_MountData.Lv)
                {
                    userConfig = configDic[i];
                    break;
                }
            }
            PopViewManager.Instance.ShowFloatView(string.Concat(new object[]
            {
                Lang.get("HeroWindowInfo_1", new object[0]),
                userConfig.id,
                Lang.get("HeroWindowInfo_2", new object[0]),
                Lang.get("BuildingUpgrade_LV1", new object[0]),
                userConfig.LevelLimit
            }), 0.5f, 0f, false);
        }
        else
        {
            this.ShowAddEXPPanel();
        }
    }

    private void btnAttrDes()
    {
    }

    private void btnBiographyDes()
    {
    }
}
