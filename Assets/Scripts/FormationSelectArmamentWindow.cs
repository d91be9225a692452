/*
 * Shows a picker window for the armament (兵械) worn by one formation, with rows that let the player
 * unlock, put on or take off armaments. Initialization reads a formation index and a close
 * callback from the window's start arguments. It then loads a row prefab asynchronously, clones
 * four SpecArmamentItem rows from it and fills them from ArmamentModel's base data keys. Each row
 * forwards its button clicks to PutArmamentOn or PutArmamentOff. Those methods call ChangeArmament
 * and, in its callback, update FormationData.ArmamentSid and ArmamentData.FormationID, close the
 * window and broadcast OnFormationUpdate.
 */
using System.Collections.Generic;
using BehaviorTree;
using BundleSystem;
using DG.Tweening;
using FrameWork;
using hgj;
using Protocool.Msg;
using UnityEngine;
using UnityEngine.UI;
using YoukiaCore;
using YoukiaGame.HotUpdate;
using YoukiaUnity;
using YoukiaUnity.App;
using YoukiaUnity.GUI;
using YoukiaUnity.GUI.AorUI;
using YoukiaUnity.GUI.AorUI.layout;
using YoukiaUnity.Resource;

public class FormationSelectArmamentWindow : GuiTreeController
{
    /// <summary>
    /// Key into FormationManager.FormationDic, also sent to ChangeArmament and the
    /// OnFormationUpdate event; overwritten from StartArgs[0] in Initialization.
    /// </summary>
    private int m_nFormationIndex = 1;

    private AorWindowBase m_kAorWindowBase;
    /// <summary>
    /// Invoked from Close before the window is closed, so the opener hears about every close,
    /// including the one after a successful change.
    /// </summary>
    private CallBack m_callBack;

    private GameObject m_objItemPref;
    private GameObject m_objGrid;

    private FormationData m_nFormationData;

    /// <summary>
    /// Filled once in the load callback; until then it is empty and UpdateView does nothing.
    /// </summary>
    private List<SpecArmamentItem> m_kArmamentList = new List<SpecArmamentItem>();

    /// <summary>
    /// Row i shows entry i, so row order follows the key order of ArmamentModel's base data
    /// dictionary.
    /// </summary>
    private List<long> m_nDataList = new List<long>();

    private AorButton m_btnClose;

    protected override void Initialization()
    {
        base.Initialization();

        m_kAorWindowBase = this.GetComponent<AorWindowBase>();
        // Unboxing with (int) needs StartArgs[0] to hold a boxed int; the as cast leaves
        // m_callBack null when StartArgs[1] is not a CallBack.
        m_nFormationIndex = (int)this.m_kAorWindowBase.StartArgs[0];
        m_callBack = this.m_kAorWindowBase.StartArgs[1] as CallBack;
        m_btnClose = GameUtils.GetChild<AorButton>(gameObject, "closeBtn", true);
        m_btnClose.onClick.AddListener(Close);

        m_objGrid = GameUtils.GetChild(gameObject, "ScrollRect/Content", true);

        // The indexer requires the index to already exist in FormationDic; this same object is
        // mutated later when armaments change.
        m_nFormationData = FormationManager.Instance.FormationDic[m_nFormationIndex];
        // The load is asynchronous, so the rows, the data list and the first UpdateView only exist
        // once this callback runs.
        YKApplication.Instance.GetManager<ResourcesManager>().LoadObject("TSUprefabs/FormationView/FormationSelectArmamentWindow_Item", (obj) => {
            if (obj == null) return;
            // Unity's overloaded == reports a destroyed window as null; if the window closed
            // before loading finished, the loaded instance is destroyed instead of being parented
            // to a dead grid.
            if (this == null)
            {
                GameObject.Destroy((obj as FResourceRefKeeper).gameObject);
                return;
            }
            FResourceRefKeeper prefKeeper = obj as FResourceRefKeeper;

            prefKeeper.transform.SetParent(m_objGrid.transform, false);

            m_objItemPref = prefKeeper.gameObject;
            // The loaded instance stays under the grid as a hidden template, and every row is
            // cloned from it.
            m_objItemPref.SetActive(false);
            // i runs from 0 to 3, creating four rows.
            for (int i = 0; i <= 3; i++)
            {
                var itemObj = GameUtils.addChild(m_objItemPref, m_objGrid.transform);
                SpecArmamentItem item = new SpecArmamentItem(itemObj, this);
                m_kArmamentList.Add(item);
            }
            // UpdateView reads one key per row, so this list is expected to hold at least as many
            // keys as there are rows.
            m_nDataList = new List<long>(ArmamentModel.Instance.BaseDataDic.Keys);

            UpdateView();
        });
    }

    /// <summary>
    /// Each row gets its armament id plus the id this formation currently wears; the row compares
    /// the two to choose between the put-off and wear buttons.
    /// </summary>
    private void UpdateView()
    {
        for (int i = 0; i < m_kArmamentList.Count; i++)
        {
            m_kArmamentList[i].UpdateData(m_nDataList[i], m_nFormationData.ArmamentSid);
        }
    }

    /// <summary>
    /// Reached from the close button, from each successful change and from a row's unlock button.
    /// </summary>
    private void Close()
    {
        if (m_callBack != null)
        {
            m_callBack.Invoke();
        }
        ShowWindowManager.Instance.CloseUI(Def.eWindowType.FormationSelectArmamentWindow);
    }

    /// <summary>
    /// 卸下兵械
    /// </summary>
    /// <param name="armamentSid"></param>
    private void PutArmamentOff(long armamentSid)
    {
        // Sid 0 asks for no armament on this formation; local state is changed only inside the
        // callback passed to ChangeArmament.
        GameNetBase.getNet<FormationNet>().ChangeArmament(0, m_nFormationIndex, () =>
        {
            PopViewManager.Instance.ShowFloatView(Lang.get("Tips_ArmamentPutOffSucceed"), 0.5f);
            // Empties the slot and marks the armament unassigned with FormationID -1, the value
            // rows test to pick the wear label.
            m_nFormationData.ArmamentSid = 0;

            ArmamentData armentData = null;
            ArmamentModel.Instance.ArmamentList.TryGetValue(armamentSid, out armentData);
            armentData.FormationID = -1;
            this.Close();
            // Dispatched after the model is updated, so listeners refresh from the new state.
            Main.Inst.GlobalEvent.DispatchEvent(eName.OnFormationUpdate, m_nFormationIndex);                 
        });
    }

    /// <summary>
    /// 装上
    /// </summary>
    /// <param name="armamentSid"></param>
    private void PutArmamentOn(long armamentSid)
    {
        //先看这个兵械是否已经装备在别的阵容上，如果有的话弹窗提示
        ArmamentData armentData = null;
        ArmamentModel.Instance.ArmamentList.TryGetValue(armamentSid, out armentData);
        FormationData armentCurFormationData = null;
        // The armament's FormationID picks the formation holding it; if no formation has that id,
        // armentCurFormationData stays null and the direct-wear branch runs.
        FormationManager.Instance.FormationDic.TryGetValue(armentData.FormationID, out armentCurFormationData);
        // Another formation holds this armament (the wear button is hidden for the one this
        // formation wears), so the player is asked before it is moved.
        if (armentCurFormationData != null)
        {
            // Formation_Tip14 gets the armament name, with +Star appended when Star is nonzero
            // (Star 2 gives name+2), and the holding formation's id twice.
            PopViewManager.Instance.ShowConfirmView(Lang.get("Formation_Tip14", armentData.BaseData.name + (armentData.Star == 0 ? "" : "+" + armentData.Star), armentCurFormationData.id, armentCurFormationData.id), Lang.get("Common_Change"), "", new CallBack<object[]>((object[] _ReturnData) =>
            {
                //布阵不可修改
                bool canAdjust = armentCurFormationData.CanEdite();
                // Checked only after the player confirms; if the holding formation cannot be
                // edited, no request is sent.
                if (!canAdjust)
                {
                    PopViewManager.Instance.ShowFloatView(Lang.get("Receive_error_garray_not_idle"), 0.5f);
                    return;
                }

                //然后装备兵械
                GameNetBase.getNet<FormationNet>().ChangeArmament((int)armamentSid, m_nFormationIndex, () =>
                {
                    PopViewManager.Instance.ShowFloatView(Lang.get("Tips_ArmamentWearSucceed"), 0.5f);
                    //先把这个阵容上已装备的兵械脱下来
                    ArmamentData oldEquip = null;
                    // m_nFormationData.ArmamentSid still names the previous armament here and must
                    // be read before it is overwritten below.
                    ArmamentModel.Instance.ArmamentList.TryGetValue(m_nFormationData.ArmamentSid, out oldEquip);
                    if (oldEquip != null)
                        oldEquip.FormationID = -1;

                    m_nFormationData.ArmamentSid = armamentSid;
                    // The armament moves instead of being shared, so the formation it came from is
                    // left empty.
                    armentCurFormationData.ArmamentSid = 0;
                    armentData.FormationID = m_nFormationIndex;
                    this.Close();
                    Main.Inst.GlobalEvent.DispatchEvent(eName.OnFormationUpdate, m_nFormationIndex);
                });
            }), null);           
        }
        else
        {
            // The armament is free, so it is equipped directly and whatever this formation wore
            // before is detached.
            GameNetBase.getNet<FormationNet>().ChangeArmament((int)armamentSid, m_nFormationIndex, () =>
            {
                PopViewManager.Instance.ShowFloatView(Lang.get("Tips_ArmamentWearSucceed"), 0.5f);
                //先把这个阵容上已装备的兵械脱下来
                ArmamentData oldEquip = null;
                ArmamentModel.Instance.ArmamentList.TryGetValue(m_nFormationData.ArmamentSid, out oldEquip);
                if (oldEquip != null)
                    oldEquip.FormationID = -1;

                m_nFormationData.ArmamentSid = armamentSid;
                armentData.FormationID = m_nFormationIndex;
                this.Close();
                Main.Inst.GlobalEvent.DispatchEvent(eName.OnFormationUpdate, m_nFormationIndex);
            });
        }
    }

    /// <summary>
    /// One list row: binds its child widgets once in the constructor, redraws on each UpdateData
    /// and keeps the shown id for its button handlers.
    /// </summary>
    private class SpecArmamentItem
    {
        private GameObject m_objItem;

        private FormationSelectArmamentWindow m_parent;

        private ItemPref m_kItem;

        private AorImage m_imgRank;

        private AorImage m_ImgTroop_Hint;
        private Text m_txtDesc;

        private AorButton m_btnUnlock;
        private AorButton m_btnPutOff;
        private AorButton m_btnWear;
        private Text m_txtWear;

        private long m_nSid;

        public SpecArmamentItem(GameObject obj, FormationSelectArmamentWindow parent)
        {
            m_objItem = obj;
            m_parent = parent;
            m_kItem = GameUtils.GetChild<ItemPref>(m_objItem, "Item/ItemPref", true);
            m_imgRank = GameUtils.GetChild<AorImage>(m_objItem, "Item/Img_Rank", true);
            m_ImgTroop_Hint = GameUtils.GetChild<AorImage>(m_objItem, "Item/Img_Troop_Hint", true);
            m_txtDesc = GameUtils.GetChild<Text>(m_objItem, "Txt_Desc", true);
            m_btnUnlock = GameUtils.GetChild<AorButton>(m_objItem, "Btn_Active", true);
            m_btnUnlock.onClick.AddListener(OnBtnUnlockClick);
            m_btnPutOff = GameUtils.GetChild<AorButton>(m_objItem, "Btn_Unload", true);
            m_btnPutOff.onClick.AddListener(OnBtnPutOffClick);
            m_btnWear = GameUtils.GetChild<AorButton>(m_objItem, "Btn_Wear", true);
            m_btnWear.onClick.AddListener(OnBtnWearClick);
            m_txtWear = GameUtils.GetChild<Text>(m_objItem, "Btn_Wear/Text", true);
        }

        public void UpdateData(long armamentSid, long curWearSid)
        {
            m_nSid = armamentSid;
            // Without owned ArmamentData the armament counts as locked, and the row shows its
            // config greyed out with only the unlock button.
            ArmamentData armamentData = ArmamentModel.Instance.GetData(armamentSid);
            if (armamentData == null)
            {
                ArmamentConfig armamentConfig = ArmamentModel.Instance.GetConfig(armamentSid);
                m_kItem.SetData(armamentConfig);
                m_kItem.ShowGaryMask(true);
                m_imgRank.gameObject.SetActive(false);
                m_ImgTroop_Hint.gameObject.SetActive(false);
                m_txtDesc.text = armamentConfig.desc;
                m_btnPutOff.gameObject.SetActive(false);
                m_btnWear.gameObject.SetActive(false);
                m_btnUnlock.gameObject.SetActive(true);
            }
            else
            {
                m_kItem.SetData(armamentData);
                m_kItem.ShowGaryMask(false);
                string rankNo = armamentData.Star == 0 ? "" : "+" + armamentData.Star;
                m_kItem.SetName(armamentData.BaseData.name + rankNo);

                m_imgRank.gameObject.SetActive(false);
                //图片
                GameUtils.GetAramamentRankImageByRank(m_imgRank, armamentData.Star);
                // The troop hint image appears only while the armament sits in a formation and is
                // picked from its FormationID.
                if (armamentData.CurrentFormationData != null)
                {
                    m_ImgTroop_Hint.gameObject.SetActive(true);
                    m_ImgTroop_Hint.LoadImage("Ui/FormationAtlas/FormationAtlas_RGB", GameUtils.GetAramamentTroopHintName(armamentData.FormationID));
                }
                else
                {
                    m_ImgTroop_Hint.gameObject.SetActive(false);
                }
                m_txtDesc.text = armamentData.BaseData.desc;
                // Only one of put-off and wear is visible: put-off for the armament this formation
                // wears, wear for any other.
                m_btnPutOff.gameObject.SetActive(armamentSid == curWearSid);
                m_btnWear.gameObject.SetActive(armamentSid != curWearSid);
                // The wear label reads as change when FormationID is not -1, that is when another
                // formation holds the armament, and as equip otherwise.
                m_txtWear.text = armamentData.FormationID != -1 ? Lang.get("Common_Change") : Lang.get("Common_PutEquip");

                m_btnUnlock.gameObject.SetActive(false);
            }

        }

        /// <summary>
        /// Closes the formation view, starts the building guide toward the Armoury, then closes
        /// this window.
        /// </summary>
        private void OnBtnUnlockClick()
        {

            Main.Inst.GlobalEvent.DispatchEvent(eNameUI.FormationView_Close);

            FunctionGuide.Instance.GuideBuildingFunction(BuildingSID.Armoury);
            m_parent.Close();
        }

        private void OnBtnPutOffClick()
        {
            m_parent.PutArmamentOff(m_nSid);

        }

        private void OnBtnWearClick()
        {
            m_parent.PutArmamentOn(m_nSid);
        }
    }
}
