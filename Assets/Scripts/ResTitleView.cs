  /*
   * Shows the player's resource counts in a title bar: two cross-battle resources or four normal
   * ones. Initialization binds each Res1..ResN text to a resource, records its starting count,
   * loads a buff icon per entry asynchronously and subscribes to resource and building-level
   * events. OnResUpdate either writes a new count at once or, when the count changed while
   * visible, enlarges the text and starts DoTextRolling. That coroutine counts up to the new value
   * and then shrinks the text back. ShowStuffUpIcon shows the buff icon while a matching mall buff
   * is active in the message queue.
   */
  using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using YoukiaUnity.App;
using YoukiaUnity.GUI.AorUI;
using YoukiaUnity.GUI.AorUI.Core;
using System.Collections.Generic;
using YoukiaCore;
using DG.Tweening;

public class ResTitleView : MonoSwitch
{
	/// <summary>
	/// Passed to OpenResBuyUsePanel when the resource button opens the buy/use panel.
	/// </summary>
	public bool OpenFastViewNeedShow = true;

	[SerializeField]
	bool mestShow = false;

    Color32 mBeyondWareHouseStorageLimit = new Color32(250, 78, 78, 0);
    Color32 mBeyondWareHouseProtectLimit = new Color32(255, 181, 108, 0);
    Color32 mNormalColor = new Color32(219, 219, 219, 0);

	Dictionary<ResType, Text> showResTrans = new Dictionary<ResType, Text>(4);
	/// <summary>
	/// Last count written to each label. OnResUpdate compares against it to decide whether to
	/// animate, and DoTextRolling starts from it.
	/// </summary>
	Dictionary<ResType, long> oldResNumber = new Dictionary<ResType, long>(4);
	/// <summary>
	/// Filled only as the pooled icons finish loading, so a type may be missing here for a while.
	/// </summary>
	Dictionary<ResType, GameObject> stuffUpIcon = new Dictionary<ResType, GameObject> ();
	
	/// <summary>
	/// Buff ids that already have an expiry timer, so each id gets only one.
	/// </summary>
	List<long> stuffTimer = new List<long> ();
	
	/// <summary>
	/// Chosen once, when the view is created; the order matches the children Res1, Res2 and so on.
	/// </summary>
	List<ResType> showResList = CrossBattleModel.Inst.IsInServer
		? new List<ResType> { ResType.Res_cb_forage, ResType.Res_cb_mineral }
		: new List<ResType> { ResType.Res_Iron, ResType.Res_Mineral, ResType.Res_Wood, ResType.Res_Forage };

    public override void OnAwake()
    {
        base.OnAwake();
        AorButton button = transform.Find("ResBtn").GetComponent<AorButton>();
        // If the buy/use window for the current server mode is already open, it is told to refresh
        // instead of being opened again.
        button.onClick.AddListener(() =>
        {
			if(!CrossBattleModel.Inst.IsInServer)
            {
                if (!ShowWindowManager.Instance.IsWindowExist(Def.eWindowType.ResBuyUseView))
                {
					CommonModel.Inst.OpenResBuyUsePanel(ResType.Null,OpenFastViewNeedShow,IsNeedAjustVipViewMoneyTitlePos);
                }
                else
                {
                    YKApplication.Instance.GlobalEvent.DispatchEvent(eNameUI.ResBuyUse_Refresh);
                }
            }
            else
            {
                if (!ShowWindowManager.Instance.IsWindowExist(Def.eWindowType.CrossBattleResBuyUseView))
                {
                    ShowWindowManager.Instance.OpenUI(Def.eWindowType.CrossBattleResBuyUseView);
                }
                else
                {
                    YKApplication.Instance.GlobalEvent.DispatchEvent(eNameUI.ResBuyUse_Refresh);
                }
            }
        });
    }

    protected override void Initialization()
    {
        base.Initialization();

        for (int i = 0; i < showResList.Count; ++i)
        {
			Transform _trans = transform.Find ("Res" + (i + 1));
			// Copy of i for the load callback, which may run after the loop has moved on.
			int index = i;
			_trans.GetComponent<Text> ().fontSize = 24;
			showResTrans.Add(showResList[i], _trans.GetComponent<Text>());
			oldResNumber.Add(showResList[i], PlayerModel.Inst.GetCoinCount(showResList[i]));
			OnResUpdate(showResList[i]);
			AorUIAssetLoader.LoadPrefabFromPool("TSUprefabs/Common/StuffUp", (_item)=>{
				// The view may have been destroyed before the load finished; the loaded item is
				// then discarded.
				if(this==null||gameObject==null){
					Destroy(_item); return;
				}
				_item.gameObject.SetActive(false);
				_item.transform.SetParent(_trans.GetChild(0),false);
				_item.transform.localPosition = new Vector3(10.4f,-9.2f,0);
				var stuffUpIconObj = _item.gameObject;
				stuffUpIcon.Add(showResList[index], stuffUpIconObj);
				OnResUpdate (showResList [index]);
			});
        }
        YKApplication.Instance.GlobalEvent.AddEvent(eName.OnResUpdate, OnResUpdate);
		YKApplication.Instance.GlobalEvent.AddEvent (BuildingStateChange.LVChange, OnWarehouseChangeEvent);
    }

    protected override void OnDisable()
    {
        base.OnDisable();
    }
    
    protected override void OnEnable()
    {
        base.OnEnable();
    }

	private void OnWarehouseChangeEvent(params object[] Args){
		long bsid = long.Parse (Args [0].ToString ());
		// Only building id 32101 triggers a full refresh; other level changes are ignored.
		if (bsid == 32101L) {
			OnAllResUpdate ();
		}
	}

	private void OnAllResUpdate(params object[] _Args){
		for (int i = 0; i < showResList.Count; ++i) {
			OnResUpdate(showResList[i]);
		}
	}

	private void OnResUpdate(params object[] arg)
	{
		ResType type = (ResType)arg[0];
		// A type without its own icon refreshes every loaded icon instead, so updates to
		// non-displayed types still recheck the buffs.
		if (stuffUpIcon.ContainsKey (type)) {
			ShowStuffUpIcon (type);
		} else if (stuffUpIcon.Count > 0) {
			foreach(KeyValuePair<ResType,GameObject> item in stuffUpIcon){
				ShowStuffUpIcon(item.Key);
			}
		}
		if (showResList.IndexOf(type) == -1) {
			return;
		}
		long tmpCount = PlayerModel.Inst.GetCoinCount(type);
		// An unchanged count, or a hidden bar, is written straight away with its colour and the
		// scale reset; no animation runs.
		if (tmpCount == oldResNumber[type] || false == gameObject.activeInHierarchy)
		{
			string tmpText = GameUtils.ResCountToString(tmpCount);

			Color32 color = mNormalColor;

            if (!CrossBattleModel.Inst.IsInServer)
            {
                if (WarehouseModel.Inst.IsOverflow(type))
                {
                    color = mBeyondWareHouseStorageLimit;
                }
                else if (tmpCount >= WarehouseModel.Inst.GetNowLvProtectedLimit(type))
                {
                    color = mBeyondWareHouseProtectLimit;
                }
            }

            showResTrans[type].text = ColorTools.HandlerTextAddColor(color, tmpText);
			oldResNumber[type] = tmpCount;
            showResTrans[type].transform.localScale = Vector3.one;
            return;
		}

		Text text = showResTrans[type];
        // Stops any earlier scale tween, so a running shrink does not fight the enlarge below.
        text.transform.DOKill();
        // 变大
        if (text.gameObject.activeInHierarchy)
        {
            text.transform.DOScale(1.25f, 0.2f).OnComplete(() =>
            {
                if (text.gameObject.activeInHierarchy)
                {
                    // oldResNumber is left untouched here; the coroutine reads it as the start
                    // value and updates it when done.
                    StartCoroutine("DoTextRolling", new object[] { type });
                }
                else
                {
                    text.transform.localScale = Vector3.one;
                }
            });
        }
        else
        {
            text.transform.localScale = Vector3.one;
        }
	}

	void ShowStuffUpIcon(ResType type){
		List<ShopGoodsData> shopItemList = ShopModel.Instance.GetGoodsList(Def.ShopType.Mall, ShopGoodsType.Buff);
		List<MSGQueueItemData> stuffList = MSGQuequeManager.Inst.GetMSGQueueListByType (MSGQueueType.Buff);
		for (int i=0; i<shopItemList.Count; ++i) {
			ItemConfig item = ConfigManager.Instance.GetConfigFromDic<ItemConfig>(shopItemList[i].Config.goodsId);
			// Checks only goods of child type 100 whose first use result names this resource type
			// by its numeric value. If several goods match, the last one checked decides
			// visibility.
			if(item.childType==100 && item.useResult[0].Length>0){
				if(item.useResult[0][0]==((int)type).ToString()){
					ItemData itemData = ItemData.GetNewItemData(shopItemList[i].Config.goodsId);
					long buffId=itemData.baseData.buffId;
					MSGQueueItemData targetData = GetItemByBuffId(buffId,stuffList);
					if(targetData !=null){
						stuffUpIcon[type].SetActive(true);
						if(!stuffTimer.Contains(buffId)){
							stuffTimer.Add(buffId);
							// The timer is set to LeftTime plus 1 and calls SuffUpIconTimeOut with
							// this buff id.
							TimerManager.AddTimer(targetData.LeftTime+1,()=>{SuffUpIconTimeOut(buffId);});
						}
					}else{
						stuffUpIcon[type].SetActive(false);
					}
				}
			}
		}
	}

	void SuffUpIconTimeOut(long key){
		ShowStuffUpIcon(ResType.Res_Rmb);
		// Dropping the id lets a later ShowStuffUpIcon schedule a new timer for the same buff.
		stuffTimer.Remove(key);
	}

	MSGQueueItemData GetItemByBuffId(long buffId,List<MSGQueueItemData> dataList){
		for (int i=0; i<dataList.Count; ++i) {
			if(dataList[i].SID == buffId){
				return dataList[i];
			}
		}
		return null;
	}

	//滚动数字效果对应的协程
	IEnumerator DoTextRolling(object[] args)
	{
		// Started by name from OnResUpdate, with the type wrapped in an object array.
		ResType type = (ResType)args[0];
		float time = Time.realtimeSinceStartup;
		long oldV = this.oldResNumber[type];
		long nowV = PlayerModel.Inst.GetCoinCount(type);
		while (true)
		{
			//总时间一定, 中间涨一次钱精度就会免于误差, 每帧增长都是匀速的也帧多帧少不影响速度, 
			//参考系的原点既是当前帧也时间
			//矢量与增量是常规的真实资源增量, 始终与总时间相关
			//速度调节系数与参考原点取决于 中间+钱的影响
			long frameRes = PlayerModel.Inst.GetCoinCount(type);

			if(nowV != frameRes)
			{
				nowV = frameRes;
				time = Time.realtimeSinceStartup;
			}
			
			if (oldV == nowV)
				break;
			
			// Each frame moves by the remaining gap times the elapsed fraction of 0.8 s, counted
			// from the last time the target changed. For example, 1000 to 2000 at 0.4 s steps to
			// 1500. Past 0.8 s the factor is 1 and the value lands on the target. A new count
			// arriving mid-roll resets the clock.
			float localCoefficient = Mathf.Min(1.0f, (Time.realtimeSinceStartup - time) / .8f);
			int vel = (int)((nowV - oldV) * localCoefficient);
			if (vel != 0)
			{
				oldV += vel;
				// Snaps a remaining gap of one unit instead of waiting for the factor to reach 1.
				if (Mathf.Abs(oldV - nowV) <= 1)
					oldV = nowV;

				string tmpText = GameUtils.ResCountToString(oldV);
                Color32 color = mNormalColor;

                if (!CrossBattleModel.Inst.IsInServer)
                {
                    if (WarehouseModel.Inst.IsOverflow(type))
                    {
                        color = mBeyondWareHouseStorageLimit;
                    }
                    else if (oldV >= WarehouseModel.Inst.GetNowLvProtectedLimit(type))
                    {
                        color = mBeyondWareHouseProtectLimit;
                    }
                }
                

				showResTrans[type].text = ColorTools.HandlerTextAddColor(color, tmpText);
			}
			yield return 0;
		}
		oldResNumber[type] = nowV;
		showResTrans[type].transform.DOScale(1.0f, 0.2f);
	}
	
    public Vector2 GetResIconScreenAnchorPosition(ResType _ResType)
    {
        Vector2 screenPos;
        if(showResTrans == null)
        {
            return new Vector2(-10000, -10000);
        }
        if(showResTrans[_ResType].transform == null)
        {
            return new Vector2(-10000, -10000);
        }
        // Screen position of the label's Image child, as seen by the UI camera.
        screenPos = YKApplication.Instance.GetManager<AorUIManager>().UICamera.WorldToScreenPoint(showResTrans[_ResType].transform.Find("Image").position);
        return screenPos;
    }

    public void ShiningResIcon(ResType _ResType)
    {
        Transform iconTransform = showResTrans[_ResType].transform.Find("Image");
        // Two yoyo loops scale the icon up to 1.2 and back, each leg taking 0.05 s, then settle it
        // at 1.
        iconTransform.DOScale(1.2f, 0.05f).SetLoops(2, LoopType.Yoyo).OnComplete(() =>
        {
            iconTransform.DOScale(1f, 0.01f);
        });
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        YKApplication.Instance.GlobalEvent.RemoveEvent(eName.OnResUpdate, OnResUpdate);
		YKApplication.Instance.GlobalEvent.RemoveEvent (BuildingStateChange.LVChange, OnWarehouseChangeEvent);
		for (int i=0; i<stuffTimer.Count; ++i) {
			TimerManager.RemoveTimer(()=>{SuffUpIconTimeOut(stuffTimer[i]);});
		}
    }

    public bool IsNeedAjustVipViewMoneyTitlePos = false;
}
