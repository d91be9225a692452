/*
 * Runs the mount lottery shop with three draws: a coin single draw, a gold single draw and a gold
 * ten draw. Each button asks the shared MountShopModel for a draw and redraws its cost label on
 * success. Awards arrive separately through a global event: the handler turns them into config
 * objects, slides the top bar and both side panels out, and then opens the award window. That
 * window's callback either slides the panels back or repeats the draw. ChooseType is set to 0
 * while the view is set up and to 1 when it is disabled, and the award event is subscribed and
 * unsubscribed along the same lifecycle.
 */
using UnityEngine;
using System.Collections.Generic;
using YoukiaUnity.GUI;
using YoukiaCore;
using UnityEngine.UI;
using YoukiaUnity.App;
using DG.Tweening;

public class MountShopView : GuiTreeController{

	private AorRawImage 	m_imgBg_1;				//背景图片

	private Text 			m_txtCoinOnceCost; 		//普通单抽金额;
	private Text 			m_txtGoldOnceCost; 		//高级单抽金额;
	private Text 			m_txtGoldTenTimeCost;  	//高级十连抽金额;
	private GameObject 		m_objMask;				//遮罩

	private MountShopModel 	m_Model;

	private MountShopData 	m_coinData;				//普通宝箱 数据
	private MountShopData 	m_GoldData;				//高级宝箱 数据

	private AorButton 		m_btnCoinOnce; 		//普通抽奖
	private AorButton 		m_btnGoldOnce; 		//高级抽奖
	private AorButton 		m_btnGoldTen; 		//高级十连抽

	private AorRawImage 	m_imgIcon_1;			//左上 宝箱图片
	private AorRawImage 	m_imgIcon_2;			//右下 宝箱图片

	private RectTransform 	m_rectLeft;			//左 框
	private RectTransform 	m_rectRight;		//右 框
	private RectTransform 	m_rectTop;			//上 框

	private float 			m_nTop_y_1;			//m_rectTop的 初始坐标y
	/// <summary>
	/// Initialization overwrites this with the top bar's own height, so 426 is only the value
	/// before setup.
	/// </summary>
	private float 			m_nTop_y_2 = 426;	//m_rectTop的 目标坐标y

	private float 			m_nLeft_x_1;		//m_rectLeft的 初始坐标x
	private float 			m_nRight_x_1;		//m_rectRight的 初始坐标x
	private float 			m_nDuration = 1;	//滑动时间

	private float 			m_nLeft_x_2 = -1200;//m_rectLeft的 目标坐标x
	private float 			m_nRight_x_2 = 1200;//m_rectRight的 目标坐标x

	/// <summary>
	/// Set to true once the slide-out finishes and back to false once the top bar has slid home;
	/// while true, award events start no new tween here.
	/// </summary>
	private bool 			m_bIsShowAnimation;	//是否正在展示动画中

	public override void OnAwake(){
		base.OnAwake();
		m_imgBg_1 = GameUtils.GetChild<AorRawImage>(this.gameObject, "bgImage");
	}


	protected override void Initialization(){
		base.Initialization();

		m_Model = MountShopModel.Instance;

		m_Model.ChooseType = 0;

		// 读取数据
		m_coinData = m_Model.GetData(MountShopType.Mount_CoinLottery);
		m_GoldData = m_Model.GetData(MountShopType.Mount_GoldLottery);

		//关闭按钮
		AorButton btnClose = GameUtils.GetChild<AorButton>(this.gameObject, "ViewTop/closeBtn");
		btnClose.onClick.AddListener(delegate() {
			ShowWindowManager.Instance.CloseUI(Def.eWindowType.MountShopView);
			return;
		});

		//遮罩
		m_objMask = GameUtils.GetChild(this.gameObject, "Mask");

		m_rectLeft  = GameUtils.GetChild(this.gameObject, "Bottom/Mount_1/Info/1").GetComponent<RectTransform>();
		m_rectRight = GameUtils.GetChild(this.gameObject, "Bottom/Mount_1/Info/2").GetComponent<RectTransform>();
		m_rectTop   = GameUtils.GetChild(this.gameObject, "ViewTop").GetComponent<RectTransform>();

		m_txtCoinOnceCost    = GameUtils.GetChild<Text>(this.gameObject, "Bottom/Mount_1/Info/1/Once/Cost/Text");
		m_txtGoldOnceCost    = GameUtils.GetChild<Text>(this.gameObject, "Bottom/Mount_1/Info/2/Once/Cost/Text");
		m_txtGoldTenTimeCost = GameUtils.GetChild<Text>(this.gameObject, "Bottom/Mount_1/Info/2/Ten/Cost/Text");

		m_txtCoinOnceCost.text    = GameUtils.GetChineseNum(m_coinData.GetOnceCost());
		m_txtGoldOnceCost.text    = GameUtils.GetChineseNum(m_GoldData.GetOnceCost());
		m_txtGoldTenTimeCost.text = GameUtils.GetChineseNum(m_GoldData.GetTenTimesCost());

		m_btnCoinOnce = GameUtils.GetChild<AorButton>(this.gameObject, "Bottom/Mount_1/Info/1/Once/Button");
		m_btnCoinOnce.onClick.AddListener(OnBtnCoinOnceClick);

		m_btnGoldOnce = GameUtils.GetChild<AorButton>(this.gameObject, "Bottom/Mount_1/Info/2/Once/Button");
		m_btnGoldOnce.onClick.AddListener(OnBtnGoldOnceClick);

		m_btnGoldTen = GameUtils.GetChild<AorButton>(this.gameObject, "Bottom/Mount_1/Info/2/Ten/Button");
		m_btnGoldTen.onClick.AddListener(OnBtnGoldTenTimesClick);
		m_imgIcon_1  = GameUtils.GetChild<AorRawImage>(this.gameObject, "Bottom/Mount_1/Info/1/Content/Frame/Border/Icon");
		m_imgIcon_2  = GameUtils.GetChild<AorRawImage>(this.gameObject, "Bottom/Mount_1/Info/2/Content/Frame/Border/Icon");


		m_imgIcon_1.LoadImage("Textures/Common/wineShop_2");
		m_imgIcon_2.LoadImage("Textures/Common/wineShop_1");

		// The top bar is read as an anchored position and the side panels as local positions,
		// because the tweens that return them use DOAnchorPosY and DOLocalMoveX respectively.
		m_nTop_y_1 = m_rectTop.transform.GetComponent<RectTransform>().anchoredPosition.y;
		m_nTop_y_2 = m_rectTop.sizeDelta.y;

		m_nLeft_x_1 = m_rectLeft.transform.localPosition.x;
		m_nRight_x_1 = m_rectRight.transform.localPosition.x;

		// Removed again in OnDisable so a disabled view stops reacting to award events.
		YKApplication.Instance.GlobalEvent.AddEvent(eNameUI.WineShopView_GetHero, OnReceiveLotteryAwardList);


	}

	protected override void OnDisable()
	{
		base.OnDisable ();
		YKApplication.Instance.GlobalEvent.RemoveEvent(eNameUI.WineShopView_GetHero,OnReceiveLotteryAwardList);
		m_Model.ChooseType = 1;
	}


	void OnBtnCoinOnceClick()
	{
		// The count 1 is the number of draws; on success the label re-reads the cost from the data
		// object so it follows whatever the data reports after the draw.
		m_Model.SendLottery(MountShopType.Mount_CoinLottery, 1, (bool bSucceed)=>{
			if (bSucceed)
			{
				m_txtCoinOnceCost.text = GameUtils.GetChineseNum(m_coinData.GetOnceCost());
				return;
			}
		} ); 
	}

	void OnBtnGoldOnceClick()
	{
		m_Model.SendLottery(MountShopType.Mount_GoldLottery, 1, (bool bSucceed)=>{
			if (bSucceed)
			{
				m_txtGoldOnceCost.text = GameUtils.GetChineseNum(m_GoldData.GetOnceCost());
				return;
			}
		});
	}

	void OnBtnGoldTenTimesClick()
	{
		m_Model.SendLottery(MountShopType.Mount_GoldLottery, 10, (bool bSucceed)=>{
			if (bSucceed)
			{
				m_txtGoldTenTimeCost.text = GameUtils.GetChineseNum(m_GoldData.GetTenTimesCost());
				return;
			}
		});
	}

	void OnReceiveLotteryAwardList(params object[] args)
	{
		// The event is expected to carry the award list at index 0 and the shop type at index 1.
		List<AwardData> kList = args[0] as List<AwardData>;
		MountShopType type = (MountShopType)args[1];

		List<object> awardList = new List<object>();

		// Each sid is matched against RoleConfig first and MountEquipConfig second; awards
		// matching neither are dropped, so awardList can be shorter than kList.
		for(int i=0; i<kList.Count; i++)
		{
			if (ConfigManager.Instance.IsExistConfigFromDic<RoleConfig>(kList[i].sid))
			{
				RoleConfig mRoleConfig = ConfigManager.Instance.GetConfigFromDic<RoleConfig>(kList[i].sid);
				awardList.Add(mRoleConfig);
			}
			else if (ConfigManager.Instance.IsExistConfigFromDic<MountEquipConfig>(kList[i].sid))
			{
				MountEquipConfig mMountEquipConfig = ConfigManager.Instance.GetConfigFromDic<MountEquipConfig>(kList[i].sid);
				awardList.Add(mMountEquipConfig);
			}
		}

		if (!m_bIsShowAnimation)
		{
			// The award window opens only when the top bar's tween completes; the side panels move
			// out to plus and minus 1200 over the same one second.
			m_rectTop.DOAnchorPosY(m_nTop_y_2, m_nDuration).OnComplete(delegate() {
				ShowViewResult(awardList, type);
			});

			m_rectLeft.DOLocalMoveX(m_nLeft_x_2,m_nDuration);
			m_rectRight.DOLocalMoveX(m_nRight_x_2,m_nDuration);
		}
	}

	void ShowViewResult(List<object> awardList, MountShopType type)
	{
		m_bIsShowAnimation = true;

		CallBack<bool> callBack = delegate(bool bRaffleOnceAgain) {

			// Unity's overloaded null check catches a view destroyed while the award window was
			// open, so the callback does not touch dead objects.
			if (null == this)
			{
				return;
			}

			RefreshView();

			// Declining a repeat slides everything back and hides the mask only when the top bar
			// tween ends.
			if (!bRaffleOnceAgain)
			{
				m_rectTop.DOAnchorPosY(m_nTop_y_1, m_nDuration).OnComplete(delegate() {
					m_bIsShowAnimation = false;
					m_objMask.SetActive(false);
				});

				m_rectLeft.DOLocalMoveX(m_nLeft_x_1,m_nDuration).OnComplete(delegate() {
				});
				m_rectRight.DOLocalMoveX(m_nRight_x_1,m_nDuration);
			}
			else
			{
				if (type != MountShopType.TimeLimitLottery)
				{
					// The repeat uses the number of converted awards as its draw count, so a ten
					// draw whose ten awards all matched a config repeats as 10. A time-limited
					// draw is never repeated and leaves the panels out.
					MountShopModel.Instance.SendLottery(type, awardList.Count, (bool bSucceed)=>{
						// Only a failed repeat slides the panels back; on success they stay out.
						if (!bSucceed)
						{
							m_rectTop.DOAnchorPosY(m_nTop_y_1, m_nDuration).OnComplete(delegate() {
								m_bIsShowAnimation = false;
								m_objMask.SetActive(false);
							});
							m_rectLeft.DOLocalMoveX(m_nLeft_x_1,m_nDuration).OnComplete(delegate() {
							});
							m_rectRight.DOLocalMoveX(m_nRight_x_1,m_nDuration);
						}
					});
				}
			}
		};

		ShowWindowManager.Instance.OpenUI(Def.eWindowType.WineShopAwardWindow, awardList, type, callBack);
	}

	void RefreshView()
	{

	}
}
