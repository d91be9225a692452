/*
 * Drives a five-tab window in which each tab loads its own panel prefab the first time it is
 * picked and reuses it after that. Tab buttons call OnBtnClick, which stores the choice in
 * m_nPreShowIndex and calls UpdateData. UpdateData repaints the tab images, then loads or reuses
 * the panel through ShowPanelDic and ends in OnPanelShow, which hides the other panels and calls
 * Show on the matching wrapper. IsInLoad blocks tab clicks while a load is pending. Each wrapper
 * is given this controller, so it can reach SetMaskShow and SetMaskClickEvent for the shared Mask
 * overlay.
 */
using UnityEngine;
using System.Collections.Generic;
using YoukiaUnity.App;
using System;
using YoukiaUnity.GUI.AorUI.Core;
using UnityEngine.UI;
using YoukiaCore;
using UnityEngine.EventSystems;
using UnityEngine.Events;


public class ArtificeViewController : MonoSwitch
{
	List<AorButton> m_btnList = new List<AorButton>();
	/// <summary>
	/// Tab images in slot order 0 to 4; UpdateData relies on each slot number equalling the
	/// ArtificeFunction value cast from it.
	/// </summary>
	List<AorImage> m_imgBtn = new List<AorImage>();
	//滚动区域
	ScrollRect m_scrollRect;
	//关闭按钮
	AorButton m_btnClose;

	/// <summary>
	/// A key whose value is null means that tab's load has started but not finished, so UpdateData
	/// neither reloads it nor shows it.
	/// </summary>
	Dictionary<ArtificeFunction, GameObject> ShowPanelDic = new Dictionary<ArtificeFunction, GameObject>();//已显示界面
	ArtificeView_ResolveRole m_kResolveRole;
	ArtificeView_Rebirth m_kRebirth;
	ArtificeView_ResolveEquipment m_kResolveEquipment;
	ArtificeView_ResolveTreasure m_kResolveTreasure;
	ArtificeView_ResolveTreasureBluePrint m_kResolveTreasureBluePrint;

	public static readonly int ResolveMaxCount = 5;

	/// <summary>
	/// Holds the enum's default value unless the window's start arguments supply a tab.
	/// </summary>
	ArtificeFunction m_nPreShowIndex;//当前选中的界面

	Transform m_Mask;
	int maxBtnIndex;
    /// <summary>
    /// Set when a panel prefab load starts and cleared in its callback; OnBtnClick drops clicks
    /// while it is set.
    /// </summary>
    bool IsInLoad;
	/// <summary>
	/// m_Mask and the tab images must be found before UpdateData repaints the tabs and opens the
	/// starting panel; the listener added last is removed in OnDestroy.
	/// </summary>
	protected override void Initialization()
	{
		base.Initialization();
		m_Mask = transform.Find("Mask");
		m_Mask.gameObject.SetActive(false);
		WidgetInit();
        UpdateData();
		Main.Inst.GlobalEvent.AddEvent(eName.OnResUpdate, UpdateGold);
    }
	protected override void OnDestroy()
	{
		base.OnDestroy();
		Main.Inst.GlobalEvent.RemoveEvent(eName.OnResUpdate, UpdateGold);
	}
	/// <summary>
	/// Acts only when args[0] is Res_Rmb, the rebirth tab is selected and its wrapper exists.
	/// </summary>
	void UpdateGold(params object[] args)
	{
		ResType type = (ResType)args [0];
		if (type != ResType.Res_Rmb)
			return;
		if (m_nPreShowIndex == ArtificeFunction.RoleRebirth)
		{
			if(m_kRebirth != null)
			{
				m_kRebirth.UpdateGold();
			}
		}
	}
	void WidgetInit()
	{
		m_scrollRect = GameUtils.GetChild<ScrollRect>(gameObject, "BtnRoot/Sv");
		object[] _args = ShowWindowManager.Instance.GetStartArgs(Def.eWindowType.ArtificeView);
		if(_args != null && _args.Length > 0)
		{
			m_nPreShowIndex = (ArtificeFunction)_args[0]; 
		}
		m_btnClose = GameUtils.GetChild<AorButton>(transform, "closeBtn");
		m_btnClose.onClick.AddListener(CloseView);

		// With the WineShop_Treasure GM switch open all five slots show; otherwise only slots 0 to
		// 2 stay active.
		maxBtnIndex = PlayerModel.Inst.IsOpenGM(Def.GMType.WineShop_Treasure)?5:3;

		for (int i = 0; i<5; ++i)
		{
			// Copies the loop variable, so each delegate reports its own slot; slot 2 raises
			// OnBtnClick((ArtificeFunction)2).
			int index = i;
			AorImage btn = GameUtils.GetChild<AorImage>(gameObject, string.Format("BtnRoot/Sv/Panel/{0}", i));
			m_imgBtn.Add(btn);
			AorButton btn2 = btn.GetComponent<AorButton>();
			GameUtils.JustAddOneButtonEvent(btn2,delegate {
				OnBtnClick((ArtificeFunction)index);
			});
			btn2.gameObject.SetActive(i < maxBtnIndex);
		}
		//滚动区域
		m_scrollRect.movementType = ScrollRect.MovementType.Clamped;
        AorButton.IsDisableAllBtn = false;
        MainSceneView.IsMainSceneCanClick = true;
    }


    void CloseView()
	{
		ShowWindowManager.Instance.CloseUI(Def.eWindowType.ArtificeView, null);
	}
	void OnBtnClick(ArtificeFunction function)
	{
		if (IsInLoad==true)
			return;
		m_nPreShowIndex = function;
        UpdateData();
	}

    void UpdateData()
	{
		// Captured locally, so the load callback files the panel under the tab that started the
		// load.
		ArtificeFunction _nowType = m_nPreShowIndex;
		for (int i = 0; i < 5; ++i)
		{
			m_imgBtn[i].LoadImage("Ui/ArtificeAtlas/ArtificeAtlas_RGB", (_nowType == (ArtificeFunction)i) ? "btn1" : "btn2", null, "Ui/ArtificeAtlas/ArtificeAtlas_Mat");
		}

		if (!ShowPanelDic.ContainsKey(_nowType))
		{
			//没有现实过则加载
			ShowPanelDic.Add(_nowType, null);
			// The null placeholder added just before this stops a second request for the same tab
			// from starting another load.
			IsInLoad = true;
			AorUIAssetLoader.LoadPrefabFromPool(GetPanelPath(m_nPreShowIndex), (_panel) =>
			{
				IsInLoad = false;
				// Stops here if the controller was destroyed during the load; IsInLoad is already
				// cleared either way.
				if(this == null || gameObject == null)
				{
					return;
				}
				ShowPanelDic[_nowType] = _panel;
				// worldPositionStays is false, so the panel keeps its prefab's local layout under
				// this controller.
				_panel.transform.SetParent(transform, false);
				_panel.transform.SetSiblingIndex(6);
				InitShowPanel(_nowType, _panel);
				OnPanelShow();
			});
		}
		else
		{
			//已加载则直接显示界面
			if (ShowPanelDic[_nowType] != null)
			{
				OnPanelShow();
			}
		}

    }

	/// <summary>
	/// Appends the tab's panel name to the ArtificeView folder, so RoleRebirth gives
	/// TSUprefabs/ArtificeView/RebirthPanel. A value outside the five cases returns the folder
	/// alone.
	/// </summary>
	string GetPanelPath(ArtificeFunction _type)
	{
		string _showPanelPath = "TSUprefabs/ArtificeView/";
		switch(_type)
		{
			case ArtificeFunction.RoleResolve:
				_showPanelPath += "ResolveRolePanel";
				break;
			case ArtificeFunction.RoleRebirth:
				_showPanelPath += "RebirthPanel";
				break;
			case ArtificeFunction.EquipmentResolve:
				_showPanelPath += "ResolveEquipmentPanel";
				break;
			case ArtificeFunction.TreasureResolve:
				_showPanelPath += "ResolveTreasurePanel";
				break;
			case ArtificeFunction.TreasureResolveBluePrint:
				_showPanelPath += "ResolveTreasureBluePrintPanel";
				break;
		}
		return _showPanelPath;
	}

	/// <summary>
	/// Each wrapper field is set once, because a tab's prefab loads only once.
	/// </summary>
	void InitShowPanel(ArtificeFunction _type,GameObject _panel)
	{
		switch(_type)
		{
			case ArtificeFunction.RoleResolve:
				m_kResolveRole = new ArtificeView_ResolveRole(_panel, this);
				break;
			case ArtificeFunction.RoleRebirth:
				m_kRebirth = new ArtificeView_Rebirth(_panel, this);
				break;
			case ArtificeFunction.EquipmentResolve:
				m_kResolveEquipment = new ArtificeView_ResolveEquipment (_panel, this);
				break;
			case ArtificeFunction.TreasureResolve:
					m_kResolveTreasure = new ArtificeView_ResolveTreasure (_panel, this);
				break;
			case ArtificeFunction.TreasureResolveBluePrint:
				m_kResolveTreasureBluePrint = new ArtificeView_ResolveTreasureBluePrint (_panel, this);
				break;
		}
	}

	void OnPanelShow()
	{
		// Hides every loaded panel except the selected one and skips tabs still loading. It then
		// calls the selected wrapper's Show.
		List<ArtificeFunction> allKeysList = new List<ArtificeFunction>(ShowPanelDic.Keys);
		for (int i = 0; i < allKeysList.Count; ++i)
		{
			if (!allKeysList[i].Equals(m_nPreShowIndex))
			{
				if (ShowPanelDic[allKeysList[i]] != null)
				{
					ShowPanelDic[allKeysList[i]].SetActive(false);
				}
			}
		}

		switch(m_nPreShowIndex)
		{
			case ArtificeFunction.RoleResolve:
				m_kResolveRole.Show();
				break;
			case ArtificeFunction.RoleRebirth:
				m_kRebirth.Show();
				break;
			case ArtificeFunction.EquipmentResolve:
				m_kResolveEquipment.Show();
				break;
			case ArtificeFunction.TreasureResolve:
				m_kResolveTreasure.Show();
				break;
			case ArtificeFunction.TreasureResolveBluePrint:
				m_kResolveTreasureBluePrint.Show ();
				break;
		}
	}

	public void SetMaskShow(bool bShow)
	{
		m_Mask.gameObject.SetActive(bShow);
	}

	/// <summary>
	/// The null check runs at click time, so a null callback makes the click do nothing.
	/// </summary>
	public void SetMaskClickEvent(CallBack back)
	{
		AorButton btn = m_Mask.GetComponent<AorButton>();
		GameUtils.JustAddOneButtonEvent(btn, delegate {
			if(back != null)
			{
				back();
			}
		});
	}
}
