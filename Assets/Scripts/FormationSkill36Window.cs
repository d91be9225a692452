/*
 * Lets the player choose which strategy config fills one slot of a formation, or clear that slot.
 * Initialization reads four start arguments (formation index, 1-based slot index, close callback,
 * the config id already in the slot), copies every config from StrategyModel's base dictionary
 * into a list and calls RefreshView. RefreshView fills the current-slot panel, the selected-config
 * panel and a recycling scroll list whose items call back into OnItemClick. Clicking an item moves
 * m_currentIndex, which CurrentData reads. The two buttons send SetSkill36 to the server; on reply
 * the formation's SkillArray is updated, OnFormationUpdate is dispatched and the window closes
 * through Close, which runs the callback first.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using YoukiaCore;
using YoukiaUnity.GUI;
using YoukiaUnity.GUI.AorUI.Core;
using YoukiaUnity.GUI.AorUI.layout;
using YoukiaUnity.GUI.AorUI.widgets;

/// <summary>
/// 36计强化界面
/// </summary>
public class FormationSkill36Window : GuiTreeController
{
    private AorWindowBase m_kAorWindow;
    /// <summary>
    /// 1-based key into FormationManager.FormationDic; overwritten from StartArgs[0] during
    /// Initialization.
    /// </summary>
    private int m_formationIndex = 1;

	/// <summary>
	/// The m_skill index. 装备位置
	/// </summary>
    private int m_skillIndex;
	
	/// <summary>
	/// The m_call back.回调
	/// </summary>
    private CallBack m_callBack;			

	/// <summary>
	/// The m_close.
	/// </summary>
    private AorButton m_close;

	/// <summary>
	/// The btn1.
	/// </summary>
    private AorButton btn1;

	/// <summary>
	/// The btn2.
	/// </summary>
    private AorButton btn2;

    /// <summary>
    /// 当前装备为空的tip
    /// </summary>
    Text noNowSkillTip;
    /// <summary>
    /// 背包为空的tip
    /// </summary>
    Text noShowSkillTip;
    /// <summary>
    /// The list panel.
    /// </summary>
    private Transform listPanel;

	/// <summary>
	/// The back ground.
	/// </summary>
	private Transform backGround;

	/// <summary>
	/// The scroll view.
	/// </summary>
    private ScrollRect scrollView;

	/// <summary>
	/// The scrolllist.循环
	/// </summary>
    private MyScrollList scrolllist;

	/// <summary>
	/// Owned strategies keyed by config id, taken from StrategyModel. A config id missing here
	/// counts as not owned: level 0 in GetStrategyLv, raw config data in RefreshItem.
	/// </summary>
	public Dictionary<long, StrategyData> StrategyList;
	
	/// <summary>
	/// The now equip panel.
	/// </summary>
    private Skill36InfoPanel nowSkillPanel;

    /// <summary>
    /// The show equip panel.
    /// </summary>
    private Skill36InfoPanel showSkillPanel;

    private FormationData m_formationData;
    /// <summary>
    /// The current item.
    /// </summary>
    private StrategyConfig CurrentData
    {
		get
		{
			// Indexes the list directly, so an empty list or an out-of-range m_currentIndex throws
			// here instead of returning null.
			return allDataConfigList[m_currentIndex];
		}
		set
		{
			// Assigning null selects the first config again.
			if (value == null)
			{
				m_currentIndex = 0;
				return;
			}
			// There is no break, so the last matching id wins; if no id matches, m_currentIndex
			// keeps its old value.
			for (int i = 0; i < allDataConfigList.Count; i++)
			{
				if (allDataConfigList[i].id.Equals(value.id))
				{
					m_currentIndex = i;
				}
			}		
		}

    }
    /// <summary>
    /// The m_current index.
    /// </summary>
    private int m_currentIndex;

	/// <summary>
	/// Positions in this list are the item indexes used by the scroll list, OnItemClick and
	/// m_currentIndex; the order comes from the dictionary's Values.
	/// </summary>
	List<StrategyConfig> allDataConfigList;

	/// <summary>
	/// Config id currently in the slot; 0 means the slot is empty (see RefreshView and
	/// PutSkill36Off).
	/// </summary>
	long m_StrategyConfigId;

    /// <summary>
    /// Init this instance.
    /// 初始化.
    /// </summary>
    protected override void Initialization()
    {
        base.Initialization();

		backGround = transform.Find("Background");

		// listPanel.
		listPanel = transform.Find("listPanel");

		// close
		m_close = backGround.Find("closeBtn").GetComponent<AorButton>();
		m_close.onClick.AddListener(Close);

		nowSkillPanel = transform.Find("ShowNowInfoBg").GetComponent<Skill36InfoPanel>();
		showSkillPanel = listPanel.Find("ShowWillInfoBg").GetComponent<Skill36InfoPanel>();

        noNowSkillTip = transform.Find("ShowNowInfoBg/tip").GetComponent<Text>();
        noShowSkillTip = listPanel.Find("ShowWillInfoBg/tip").GetComponent<Text>();
        noNowSkillTip.text = Lang.get("FormationSkill36Window_1");
        noShowSkillTip.text = Lang.get("FormationSkill36Window_2");
        //btn2 replace btn1 put off

        btn1 = listPanel.transform.Find("Btn1").GetComponent<AorButton>();
        btn2 = listPanel.transform.Find("Btn2").GetComponent<AorButton>();

        btn1.onClick.AddListener(PutSkill36Off);
        btn2.onClick.AddListener(PutSkill36On);

        scrollView = listPanel.Find("scrollView").GetComponent<ScrollRect>();

		scrolllist = scrollView.gameObject.GetComponent<MyScrollList>();

        m_kAorWindow = GetComponent<AorWindowBase>();
		//需要正确的idx.在编队中是1开始
        m_formationIndex = (int)m_kAorWindow.StartArgs[0];
        // Throws if the formation index is not a key of FormationDic.
        m_formationData = FormationManager.Instance.FormationDic[m_formationIndex];
        //需要正确的skillidx.1开始
		m_skillIndex = (int)m_kAorWindow.StartArgs[1];
        m_callBack = m_kAorWindow.StartArgs[2] as CallBack;
		// An unboxing cast, so StartArgs[3] must hold a boxed long, not an int.
		m_StrategyConfigId = (long)m_kAorWindow.StartArgs[3];

		//当前技能

		StrategyList = StrategyModel.Instance.StrategyList;

		allDataConfigList = new List<StrategyConfig>(StrategyModel.Instance.BaseDataDic.Values);
		
		// The window always opens with the first config selected, whatever is equipped.
		m_currentIndex = 0;
        //刷新界面
        RefreshView();
    }

	/// <summary>
	/// Close this instance. 
	/// </summary>
	private void Close()
	{
		if (m_callBack != null)
		{	//刷新
			// The callback runs before CloseUI, so the opener can refresh while this window still
			// exists.
			m_callBack();
		}
		ShowWindowManager.Instance.CloseUI(Def.eWindowType.FormationSkill36Window);
	}
    /// <summary>
    /// Puts the equipment off.
    /// 36计下阵.
    /// </summary>
    /// <returns>The equipment off.</returns>
    private void PutSkill36Off()
    {
		//暂时用0代表
        if(m_formationData.SkillArray[m_skillIndex-1]==0)
        {
            // Empty slot (id 0): nothing to remove, no request is sent.
            return;
        }
        // Id 0 asks the server to clear the slot; SkillArray is 0-based while m_skillIndex is
        // 1-based, so slot 1 is element 0.
        GameNetBase.getNet<FormationNet>().SetSkill36( 0,  m_formationIndex,  m_skillIndex, new CallBack(()=>{
			m_formationData.SkillArray[m_skillIndex-1]=0;
			
			Main.Inst.GlobalEvent.DispatchEvent(eName.OnFormationUpdate);
			Close();
        }));

    }

    /// <summary>
    /// Puts the equipment on.
    /// 36计上阵.
    /// </summary>
    /// <returns>The equipment error.</returns>
    private void PutSkill36On()
    {
		
        // The getter indexes the list, so this is only null when the list holds a null entry.
        if (CurrentData == null)
        {
            PopViewManager.Instance.ShowFloatView(Lang.get("FormationSkill36Window_3"), 0.5f);
            return;
        }
		// 选择列表中的当前技能ID
		long currentSelectSkillId = CurrentData.id;
		// 判断是否已经使用
		if(StrategyModel.Instance.HasBeenUsed(currentSelectSkillId))
		{	
			// 获取已装备位置
			long teamIndex = StrategyModel.Instance.GetBeUsedTeamIndex(currentSelectSkillId);
			// 如果已装备位置和当前技能装备位置相同 不显示任何提示
			if(teamIndex == m_formationData.id)
				return;
            // The config is in use by another formation; the same formation returned silently
            // above.
            PopViewManager.Instance.ShowFloatView(Lang.get("FormationSkill36Window_6"), 0.5f);
			return;
			
		}
        //判断是否解锁
        if (StrategyModel.Instance.CheckIsActive(currentSelectSkillId) == false)
        {
            PopViewManager.Instance.ShowFloatView(Lang.get("FormationSkill36Window_4"), 0.5f);
            return;
        }
        // This formation already holds the config in one of its slots.
        if (m_formationData.ExistSkill(currentSelectSkillId))
        {

            PopViewManager.Instance.ShowFloatView(Lang.get("FormationSkill36Window_5"),0.5f);
            return;
        }
		//当前选择的技能ID与该技能原来的ID相等 则不需要继续发送
		if(currentSelectSkillId.Equals(m_StrategyConfigId))
		{
			// Choosing the config already in this slot closes without a request.
			Close();
			return;
		}
        GameNetBase.getNet<FormationNet>().SetSkill36((int)currentSelectSkillId, m_formationIndex, m_skillIndex, new CallBack(()=>
        {
           
            // CurrentData is read when the reply arrives, not when the request was sent.
            m_formationData.SkillArray[m_skillIndex-1] = CurrentData.id;
			Main.Inst.GlobalEvent.DispatchEvent(eName.OnFormationUpdate);
            Close();
        }));
    }
    #region UI刷新

    /// <summary>
    /// Raises the item click event.
    /// </summary>
    /// <param name="item">Item.</param>
    void OnItemClick(GameObject item)
    {
        for (int i = 0; i < scrolllist.Items.Count; i++)
        {
            if (null != scrolllist.Items[i])
            {
                // Only the clicked item stays highlighted; null entries are skipped.
                scrolllist.Items[i].GetComponent<ItemPref>().SetSelect(scrolllist.Items[i] == item);
            }
        }
        // The item's GameObject name must be its index in allDataConfigList; a non-numeric name
        // throws FormatException.
        m_currentIndex = int.Parse(item.name);
		SetChangeBtnShow();
		showSkillPanel.RefreshPanel(new StrategyData(CurrentData.id,GetStrategyLv(CurrentData.id)));
    }

	void SetChangeBtnShow()
	{
		// The put-on button is grayed when the config is locked or already used by any formation.
		var isGray = !StrategyModel.Instance.CheckIsActive(CurrentData.id) ||
		StrategyModel.Instance.HasBeenUsed(CurrentData.id);
	   btn2.SetGray(isGray);
       btn2.transform.Find("Text").GetComponent<YoukiaUnity.GUI.AorUI.effects.Gradient>().enabled = !isGray;
	}
    /// <summary>
    /// Refreshs the view.
    /// </summary>
    public void RefreshView()
    {
		// An empty slot hides the remove button and the current-slot tip is shown instead.
		var noNow = m_StrategyConfigId == 0;
		transform.Find("ShowNowInfoBg").gameObject.SetActive(true);
		noNowSkillTip.gameObject.SetActive(noNow);
		StrategyData nowSkillData = null;
		btn1.gameObject.SetActive(!noNow);
		if(!noNow)
			nowSkillData = StrategyList[m_StrategyConfigId];
		// 设置界面大小
		SetPanelSize(noNow);
        nowSkillPanel.RefreshPanel(nowSkillData);
        //刷新选择的
		CurrentData = allDataConfigList[m_currentIndex];
		showSkillPanel.RefreshPanel(new StrategyData(CurrentData.id,GetStrategyLv(CurrentData.id)));

        //当前没有，显示无可用
		noShowSkillTip.gameObject.SetActive(CurrentData == null);
		
		string putTipStr = Lang.get("Common_PutEquip");

		btn2.transform.Find("Text").GetComponent<Text>().text = putTipStr;
		
		SetChangeBtnShow();      
		// The list is driven by the config count; each visible item is filled by RefreshItem.
		scrolllist.StartUpdataDragInfo(allDataConfigList.Count, RefreshItem, "TSUprefabs/Common/Items/StrategyItem", 0);
    }

	void SetPanelSize(bool Unequip)
	{
		Vector3 pos = listPanel.localPosition;
		// Empty slot: the list panel sits at x 0 and the background is 700 wide; otherwise x 150
		// and 986 wide, leaving room for the current-slot panel.
		pos.x = Unequip?0:150;
		listPanel.localPosition = pos;

		var rect = backGround.GetComponent<RectTransform>();
		if (Unequip)
			rect.sizeDelta= new Vector2(700, 582);
		else
			rect.sizeDelta= new Vector2(986, 582);
	}
    /// <summary>
    /// Refreshs the item.
    /// 刷新Item显示.
    /// </summary>
    /// <param name="Trns">Trns.</param>
    /// <param name="Index">Index.</param>
    public void RefreshItem(Transform Trns, int Index)
	{
		Trns.gameObject.SetActive(true);
        ItemPref _prefItem = Trns.GetComponent<ItemPref>();
       object data = null;
		//引导的时候，会在第一次请求之前rereQuest，导致这儿弹错
		StrategyConfig baseData = allDataConfigList[Index];

		bool isActive = StrategyModel.Instance.CheckIsActive(baseData.id); 
		// Owned configs pass their StrategyData (with level) to the item; unowned ones pass the
		// StrategyConfig.
		if(StrategyList.ContainsKey(baseData.id))
		{
			data = StrategyList[baseData.id];
		}
        else
        {
			data = baseData;
        }
        _prefItem.SetData(data,false,false);
		
        // Locked configs show a gray icon.
        _prefItem.GetIcon().SetGray( !isActive);
        _prefItem.SetClick(OnItemClick);
        // Recycled items must re-evaluate selection, since one object can show different indexes.
        _prefItem.SetSelect((Index == m_currentIndex));
		ControlTeamBg(Trns, baseData.id);
		

	}

	void ControlTeamBg(Transform Trns, long id)
	{
		// The "Tip" child marks configs already placed in a formation.
		var tipTarns= GameUtils.GetChild(Trns, "Tip", true);
		bool been = StrategyModel.Instance.HasBeenUsed(id);
		if(!been)
		{
			tipTarns.gameObject.SetActive(false);
		}
		else
		{
			tipTarns.gameObject.SetActive(true);
			//teamIdx和配置id
			long teamIdx = StrategyModel.Instance.GetBeUsedTeamIndex(id);
			Text tipName = GameUtils.GetChild<Text>(tipTarns, "Text", true);
			// Label text is the formation word followed by the Chinese numeral for the team index,
			// e.g. team 2 gives the word plus the numeral for two.
			tipName.text = string.Format ("{0}{1}",Lang.get("MSGQueue_Formation"), GameUtils.GetChineseNumDesc((int)teamIdx));
		}
	}

	// 获取36技能强化后的等级
	int GetStrategyLv(long id)
	{
		
		// Unowned configs report level 0.
		if(!StrategyList.ContainsKey(id))
		{
			return 0;
		}
		return StrategyList[id].Lv;
	}
    #endregion
}
