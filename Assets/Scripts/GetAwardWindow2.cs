/*
 * Shows a grid of received awards, then flies an icon for each one from its grid slot toward an
 * on-screen target and closes itself. Initialization reads the window's start arguments and passes
 * the award list to OnShowAward. OnShowAward builds sorted AwardGroup entries, fills the grid and
 * arms a two-second timer. DelayClose runs either from that timer or from the sure button. It
 * fires the callback, spawns one fly effect per award, and calls OnSureBtn once the loads report
 * back. mAwardGroup carries each slot's transform from OnShowAward to DelayClose.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using YoukiaCore;
using YoukiaUnity.App;
using YoukiaUnity.GUI;
using YoukiaUnity.GUI.AorUI;
using YoukiaUnity.GUI.AorUI.Core;
using YoukiaUnity.GUI.AorUI.layout;

/// <summary>
/// 获得物品窗口
/// </summary>
public class GetAwardWindow2 : GuiTreeController
{
	AorWindowBase window;
	
	CallBack _btnClick;
	RectTransform m_rectWindow;

	AorButton sureBtn;

	ScrollRect m_svAward;
	GameObject m_awardPrefab;
	GridLayoutGroup m_GridLayoutGroup;
	AorUIManager mUIManager;

	public override void OnAwake()
	{
		base.OnAwake();
	}

	protected override void Initialization()
	{
		base.Initialization();

		window = GetComponent<AorWindowBase>();

		m_rectWindow = transform.Find("Window#").GetComponent<RectTransform>();
		sureBtn = transform.Find("Window#/sureBtn").GetComponent<AorButton>();
		
		// Start arguments are positional: index 0 is the award list, 1 the button label and 2 the
		// callback. The as-casts leave a slot null when it holds another type.
		string lbl = window.StartArgs[1] as string;
		_btnClick = window.StartArgs[2] as CallBack;
		mUIManager = YKApplication.Instance.GetManager<AorUIManager>();

		if (string.IsNullOrEmpty(lbl))
		{
			lbl = Lang.get("Common_Sure");
		}

		sureBtn.transform.Find("Text").GetComponent<Text>().text = "";

		OnShowAward(window.StartArgs[0] as List<AwardData>);

		AorButton.IsDisableAllBtn = false;
		// The timer is removed before the direct call so DelayClose does not run a second time two
		// seconds later.
		sureBtn.onClick.AddListener(delegate
		{
			TimerManager.RemoveTimer(DelayClose);
			DelayClose();
		});

        GameAudioManager.Inst.PlaySoundWithConfigID(18);
	}

	void OnSureBtn()
	{
		window.Close();

        Main.Inst.GlobalEvent.DispatchEvent(eNameUI.GetAwardWindow_Close);
	}

	List<AwardGroup> mAwardGroup = new List<AwardGroup>();
	public void OnShowAward(List<AwardData> awardList)
	{
		if (awardList == null)
			return;

		m_awardPrefab = transform.Find("Window#/ItemPref").gameObject;
		m_svAward = transform.Find("Window#/Sv").GetComponent<ScrollRect>();
		m_GridLayoutGroup = transform.Find("Window#/Sv/grid").GetComponent<GridLayoutGroup>();
		GameUtils.ClearChildren(m_GridLayoutGroup.transform);

		int maxCount = awardList.Count;

		for (int i = 0; i < maxCount; i++)
		{
			AwardGroup group = new AwardGroup(awardList[i]);
			mAwardGroup.Add(group);
		}

		// Sorting happens before any grid child is created, so sibling order in the grid follows
		// ThisSortID rather than the input list.
		mAwardGroup.Sort(AwardSortComparer);

		for (int i = 0; i < mAwardGroup.Count; i++)
		{
			GameObject award = GameUtils.addChild(m_awardPrefab, m_GridLayoutGroup.transform, true);
			award.name = mAwardGroup[i].ThisAwardData.sid.ToString();

			ItemPref itemPref = award.GetComponent<ItemPref>();
			if (null == itemPref)
			{
				itemPref = award.AddComponent<ItemPref>();
			}

			itemPref.SetData(mAwardGroup[i].ThisAwardData);
			itemPref.ShowCount(true);

			if (mAwardGroup.Count > 1)
				itemPref.ShowName(false); 

			mAwardGroup[i].ThisTransform = itemPref.transform;
		}
		
		TimerManager.AddTimer(2.0f,DelayClose,true);
	}

	/// <summary>
	/// Ascending by ThisSortID, returning 0 on a tie. List.Sort is not stable, so tied entries may
	/// come out in any order.
	/// </summary>
	private int AwardSortComparer(AwardGroup a, AwardGroup b)
	{
		int result = 0;

		if (a.ThisSortID > b.ThisSortID)
			result = 1;
		else if (a.ThisSortID < b.ThisSortID)
			result = -1;
		return result;
	}

	void DelayClose()
	{
		// Unity's overloaded equality makes this true once the window is destroyed, so a timer
		// firing after that does nothing.
		if (this == null)
			return;

		if (_btnClick != null)
		{
			_btnClick();
		}

		// loadCount is decremented inside the loop, not in the load callbacks. With asynchronous
		// loads it is already 0 when the first callback runs, so that callback closes the window,
		// and hasCloseed stops the rest from closing it again. For example, with three awards the
		// loop leaves loadCount at 0, and whichever of the three loads finishes first calls
		// OnSureBtn.
		int loadCount = mAwardGroup.Count;
		bool hasCloseed = false;

		for (int i = 0; i < mAwardGroup.Count; i++)
		{
			// Per-iteration copy so each callback reads its own group rather than the shared loop
			// variable.
			int index = i;

			// Cached now, while the grid slot still exists, because the callbacks run later and
			// start the effect from this position.
			mAwardGroup[index].ThisTransformPosition = mAwardGroup[index].ThisTransform.position;

			AwardData awardData = mAwardGroup[index].ThisAwardData;
			ItemData itemData = null;
			Json_Goods jsonGoodsData = null;
			if (GameUtils.GetTypeWithAwardType(awardData.type) == ObjectType.Month_card)
			{
				jsonGoodsData = RechargeModel.Instance.GetData(awardData.sid.ToString());
			}
			else
				itemData = ItemData.GetNewItemData(awardData.sid, awardData.uid, awardData.num);
			
			// Only resource items map their base id onto ResType. Month cards and other items fall
			// back to default(ResType) when the fly target is chosen.
			ResType fromType = (itemData != null && itemData.IsRes) ? (ResType)(itemData.baseData.id) : default(ResType);
			Vector2 targetPosition = EffectPositionModel.Inst.GetResFlyScreenPosition(fromType);
			loadCount--;

			if (fromType == ResType.Res_Exp)
			{
				AorUIAssetLoader.LoadPrefabFromPool(
					"Effect/Ui_effect/huodewupingjiangli_effect/huodewupingjiangli_effect01",
					delegate (GameObject go)
					{
						if (go != null)
						{
							RectTransform goTrans = go.transform.GetComponent<RectTransform>();
							mUIManager.AddToFloatingLayer(goTrans, EffectPositionModel.Inst.SubTopFloatLayer, true);  
							Vector2 pos = mUIManager.UICamera.WorldToScreenPoint(mAwardGroup[index].ThisTransformPosition);
							goTrans.localScale = mUIManager.StageScale;
							goTrans.anchoredPosition = new Vector2(pos.x, pos.y);
							EffectFlyController fly = go.GetComponent<EffectFlyController>();
							if (loadCount <= 0 && hasCloseed == false)
							{
								hasCloseed = true;
								OnSureBtn();
							}

							fly.Init(targetPosition);
						}
						else
						{
							if (loadCount <= 0 && hasCloseed == false)
							{
								hasCloseed = true;
								OnSureBtn();
							}
						}
					}
				);
			}
			else
			{
				ItemPrefBase.LoadPref(ItemPrefBase.ItemBaseType.prop, EffectPositionModel.Inst.SubTopFloatLayer.transform,
					delegate (GameObject _Object)
					{
						if (_Object != null)
						{
							RectTransform objTrans = _Object.transform.GetComponent<RectTransform>();
							objTrans.localScale = new Vector3(0.5f, 0.5f, 0.5f);
							// Zero anchors and pivot measure anchoredPosition from the bottom-left
							// corner, matching the screen coordinates returned by
							// WorldToScreenPoint.
							objTrans.anchorMax = Vector2.zero;
							objTrans.anchorMin = Vector2.zero;
							objTrans.pivot = Vector2.zero;

							mUIManager.AddToFloatingLayer(objTrans, EffectPositionModel.Inst.SubTopFloatLayer, true);
							Vector2 pos = mUIManager.UICamera.WorldToScreenPoint(mAwardGroup[index].ThisTransformPosition);
							objTrans.anchoredPosition = new Vector2(pos.x, pos.y);

							int quality = 0;
							string icon = "";
							if (itemData != null)
							{
								quality = itemData.baseData.quality;
								icon = itemData.baseData.icon;
							}
							else if (jsonGoodsData != null)
							{
								icon = jsonGoodsData.Desc2;
								// Month cards have no ItemData. Their icon comes from Desc2,
								// quality stays 0, and they fly to the card anchor instead of the
								// resource target.
								targetPosition = EffectPositionModel.Inst.CardEffectAnchorPoint;
							}
							
							_Object.GetComponent<ItemPrefBase>().SetData(quality, icon, delegate
							{
								EffectFlyController fly = _Object.AddComponent<EffectFlyController>();
								if (loadCount <= 0 && hasCloseed == false)
								{
									hasCloseed = true;
									OnSureBtn();
								}

								fly.Init(targetPosition);
							});
						}
						else
						{
							if (loadCount <= 0 && hasCloseed == false)
							{
								hasCloseed = true;
								OnSureBtn();
							}
						}
					}
				);
			}
		}
	}


	protected override void OnDestroy()
	{
		base.OnDestroy();
	}
}
