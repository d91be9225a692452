/*
 * Builds the chamberlain main window. Initialization caches the close button and the Middle, Left
 * and Right panels, then loads two prefabs asynchronously. The lord prefab is placed under Middle
 * and wrapped in a ChamberlainView_Lord, and only then are the one-second timer and the
 * MonarchUpdate event hooked up. The office-item prefab stays hidden and acts as a template: it is
 * cloned into Left for loyal offices and into Right for traitor offices, and each clone is filled
 * from MonarchModel. OnTimer passes each tick on to the lord panel and to every office item, and
 * OnDestroy removes the timer and the event.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using FrameWork;
using YoukiaCore;
using YoukiaUnity.App;
using YoukiaUnity.GUI;
using YoukiaUnity.Resource;

/// <summary>
/// 大臣系统主界面
/// </summary>
public class ChamberlainView : GuiTreeController
{
	private AorButton m_btnHide;
	private GameObject m_objMiddle;
	private GameObject m_objLordInfo;
	/// <summary>
	/// Stays null until the lord prefab's load callback runs, which is why OnTimer checks it before
	/// use.
	/// </summary>
	private ChamberlainView_Lord  m_kLord;
	/// <summary>
	/// Hidden template from the ChamberLain_Item prefab; every office item is a clone of it.
	/// </summary>
	private GameObject m_objOffceItem;
	private GameObject m_objLeft;
	private GameObject m_objRight;

	/// <summary>
	/// 官职人员
	/// </summary>
	private List<Chamberlain_OfficeItem> m_kLoyalList = new List<Chamberlain_OfficeItem>();		//忠臣列表
	/// <summary>
	/// Both lists only ever grow, and InitOffce reuses their entries by index.
	/// </summary>
	private List<Chamberlain_OfficeItem> m_kTraitorList = new List<Chamberlain_OfficeItem>();    //奸臣列表

	protected override void Initialization()
	{
		base.Initialization();

		GameObject objWindow = gameObject;

		// 获取控件.
		m_btnHide = GameUtils.GetChild<AorButton>(objWindow, "closeBtn");       //返回按钮
		m_btnHide.onClick.AddListener(OnBtnCloseClick);
		m_objMiddle = GameUtils.GetChild(objWindow, "Middle");

		m_objLeft = GameUtils.GetChild(objWindow, "Left/Panel");
		m_objRight = GameUtils.GetChild(objWindow, "Right/Panel");

		// 加载Lord预制.
		YKApplication.Instance.GetManager<ResourcesManager>().LoadObject(
			"TSUprefabs/MonarchView/ChamberlainView_Lord", (obj =>
			{
				// A failed load returns at once, so the lord panel, the timer and the
				// MonarchUpdate event are never set up.
				if (obj == null)
				{
					return;
				}

				// Unity's overloaded == makes this true once the window has been destroyed before
				// the load finished, and the new instance is destroyed so it is not left without a
				// parent.
				if (this == null)                                       //如果对象不存在则销毁对象
				{
					UnityEngine.Object.Destroy(((FResourceRefKeeper)obj).gameObject);
					return;
				}
				FResourceRefKeeper loaded = (obj as FResourceRefKeeper);
				// Passing false keeps the prefab's local layout relative to Middle instead of its
				// world position.
				loaded.transform.SetParent(m_objMiddle.transform, false);
				m_objLordInfo = loaded.gameObject;
				m_kLord = new ChamberlainView_Lord(m_objLordInfo, this);
				// The timer and the event are registered after m_kLord exists, so
				// OnReceiveMonarchUpdate always has a panel to refresh.
				UpdateLordInfo();


				//Timer
				TimerManager.AddTimer(1f, OnTimer);
				//Event
				Main.Inst.GlobalEvent.AddEvent(eName.MonarchUpdate, OnReceiveMonarchUpdate);
			}));
		//忠、奸预制
		YKApplication.Instance.GetManager<ResourcesManager>().LoadObject(
			"TSUprefabs/MonarchView/ChamberLain_Item", (obj =>
			{
				if (obj == null)
				{
					return;
				}

				if (this == null)                                       //如果对象不存在则销毁对象
				{
					UnityEngine.Object.Destroy(((FResourceRefKeeper)obj).gameObject);
					return;
				}
				FResourceRefKeeper loaded = (obj as FResourceRefKeeper);
				loaded.transform.SetParent(objWindow.transform, false);
				m_objOffceItem = loaded.gameObject;
				// Only the template is deactivated; the clones made from it by addChild are what
				// gets shown.
				m_objOffceItem.SetActive(false);
				InitOffce();
				UpdateOffice();
				// One tick runs at once so the items show current timer values without waiting the
				// first second.
				OnTimer();
			}));
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		// Mirrors the registrations made in the lord prefab's load callback.
		TimerManager.RemoveTimer(OnTimer);
		Main.Inst.GlobalEvent.RemoveEvent(eName.MonarchUpdate, OnReceiveMonarchUpdate);
	}

	/// <summary>
	/// 执政官信息更新回调消息
	/// </summary>
	/// <param name="args"></param>
	void OnReceiveMonarchUpdate(params object[] args)
	{
		UpdateLordInfo();
	}

	/// <summary>
	/// Ticks the lord panel (once it is loaded) and then every loyal and traitor item, once per
	/// second.
	/// </summary>
	void OnTimer()
	{
		if (m_kLord != null)
		{
			m_kLord.OnTimer();
		}
		for (int i = 0; i < m_kLoyalList.Count; ++i )
		{
			m_kLoyalList[i].OnTimer();
		}
		for (int i = 0; i < m_kTraitorList.Count; ++i)
		{
			m_kTraitorList[i].OnTimer();
		}
	}

	/// <summary>
	/// 刷新InfoLord
	/// </summary>
	private void UpdateLordInfo()
	{
		// Chooses between the empty state and the filled state of the lord panel.
		bool hasLord = MonarchModel.Instance.CheckHasLordNow();
		if (!hasLord)
		{
			m_kLord.UpdateEmpty();
			return;
		}

		//有执政官
		m_kLord.UpdateLordInfo();
	}

	/// <summary>
	/// 初始化官职职位：忠臣在左，奸臣在右
	/// </summary>
	private void InitOffce()
	{
		// Items are reused by index and new clones are added only when the config list is longer.
		// For example, three configs and two existing items give one new clone. Items beyond the
		// config count are left as they are.
		List<ChamberlainConfig> loyalList = MonarchModel.Instance.GetChamberlainListByType(ChamberlainOffceType.BenefitOffice);
		//初始化忠臣List
		for(int i = 0 ; i < loyalList.Count ; ++i)
		{
			if(m_kLoyalList.Count <= i)
			{
				GameObject objItem = GameUtils.addChild(m_objOffceItem , m_objLeft.transform);
				Chamberlain_OfficeItem item = new Chamberlain_OfficeItem(objItem,this);
				m_kLoyalList.Add(item);
			}
			m_kLoyalList[i].Init(loyalList[i]);
		}
		List<ChamberlainConfig> traitorList = MonarchModel.Instance.GetChamberlainListByType(ChamberlainOffceType.DebuffOffice);
		for (int i = 0; i < traitorList.Count; ++i)
		{
			if (m_kTraitorList.Count <= i)
			{
				GameObject objItem = GameUtils.addChild(m_objOffceItem, m_objRight.transform);
				Chamberlain_OfficeItem item = new Chamberlain_OfficeItem(objItem, this);
				m_kTraitorList.Add(item);
			}
			m_kTraitorList[i].Init(traitorList[i]);
		}
	}

	/// <summary>
	/// 更新Office状态
	/// </summary>
	public void UpdateOffice()
	{
		//首先刷新是不是自己是不是君主
		bool isLord = MonarchModel.Instance.CheckIsLord();
		//判断是否有人占据君主
		bool haveLord = MonarchModel.Instance.CheckHasLordNow();
		
		// isLord and haveLord are computed once and passed to every item. An item whose office sid
		// has an occupant gets UpdateData, and any other item gets UpdateEmpty.
		for(int i = 0 ; i < m_kLoyalList.Count ; ++i)
		{
			UserData userData = MonarchModel.Instance.GetOfficeUserBySid(m_kLoyalList[i].m_nOfficeSid);
			if(userData != null)
			{
				m_kLoyalList[i].UpdateData(userData, isLord, haveLord);
			}
			else
			{
				m_kLoyalList[i].UpdateEmpty(isLord, haveLord);
			}
		}
		for (int i = 0; i < m_kTraitorList.Count; ++i)
		{
			UserData userData = MonarchModel.Instance.GetOfficeUserBySid(m_kTraitorList[i].m_nOfficeSid);
			if (userData != null)
			{
				m_kTraitorList[i].UpdateData(userData, isLord, haveLord);
			}
			else
			{
				m_kTraitorList[i].UpdateEmpty(isLord, haveLord);
			}
		}
	}


	#region Dele

	void OnBtnCloseClick()
	{
		ShowWindowManager.Instance.CloseUI(Def.eWindowType.ChamberlainView);
	}


	#endregion
}
