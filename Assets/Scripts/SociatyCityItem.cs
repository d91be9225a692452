/*
 * Shows one city row in the guild info window: name, type label, power, level, a clickable
 * coordinate link and either the city's bonus text or a give-up countdown. OnAwake caches the
 * child components once; InitView fills them, wires the locate button, and sets the status icon.
 * The icon is a defend or attack marker, or, for FightType -1 when not in cross server and the
 * player's Position value is below 2, a button that starts or cancels abandoning the city.
 * InitView ends by running OnTimer and registering it to repeat every second. OnTimer swaps the
 * bonus text with the countdown and sets the give-up button's gray state. The timer is removed
 * before InitView runs again after an abandon or cancel succeeds, in the defend and attack
 * branches before it is re-added, and in OnDestroy.
 */
using UnityEngine;
using UnityEngine.UI;

using YoukiaUnity.App;
using YoukiaCore;

public class SociatyCityItem : MonoSwitch
{
	Text m_name;
	Text m_level;
	Text m_type;
    Text giveUpTimer; //放弃倒计时
    Text m_power;
	AorTextIncSprites m_location;
	Text m_add;
	AorButton m_btnLocalization;
	AorImage m_FightType;
    AorButton giveupBtn;
    /// <summary>
    /// Set by InitView; the button callbacks and OnTimer read it later.
    /// </summary>
    public SociatyCityData CurrentData;

    private SociatyInfoWindow m_SociatyInfoWindow;

	private Transform m_Transform;
	private string m_strAttr;  //加成属性
	
	public override void OnAwake ()
    {        
		base.OnAwake();

		m_Transform = transform;
		m_name = m_Transform.Find("name").GetComponent<Text>();
		m_level = m_Transform.Find("level").GetComponent<Text>();
		m_type = m_Transform.Find("type").GetComponent<Text>();
		m_power = m_Transform.Find("power").GetComponent<Text>();
		m_location = m_Transform.Find("location").GetComponent<AorTextIncSprites>();
		m_add = m_Transform.Find("add").GetComponent<Text>();
		m_FightType = m_Transform.Find ("FightType").GetComponent<AorImage>();
		m_btnLocalization = m_Transform.Find ("Btn_Localization").GetComponent<AorButton>();
        giveUpTimer = m_Transform.Find("giveUpTimer").GetComponent<Text>();
        // The give-up button is taken from the FightType image's own object, so hiding m_FightType
        // also hides the button.
        giveupBtn = m_FightType.transform.GetComponent<AorButton>();
    }

	public void InitView(SociatyCityData data, SociatyInfoWindow window)
    {
		CurrentData = data;
        m_SociatyInfoWindow = window;

		GameUtils.JustAddOneButtonEvent (m_btnLocalization, delegate 
		{
			// Closes the guild system view first, then moves the map to the city's UV coordinate
			// with only a selection shown.
			m_SociatyInfoWindow.m_SociatySystemView.OnClickCloseBtn();
			FunctionGuide.Instance.GuideMapView_Pos(CurrentData.config.UVCoord[0],CurrentData.config.UVCoord[1],null,MapJumpType.JustShowSelect);
		});

		m_name.text = CurrentData.config.name;
        // Label priority: a granary wins, then a capital, otherwise the generic name.
        m_type.text = CurrentData.IsGranary() ? Lang.get("SociatyCityItem_12") : (CurrentData.config.IsCapital ? Lang.get("SociatyCityItem_1") : Lang.get("Guild_name11"));
        if (CrossBattleModel.Inst.IsInServer)
        {
            this.m_power.text = "";
        }
        else
        {
            this.m_power.text = CurrentData.config.Power.ToString();
        }
		m_level.text = Lang.get("Common_Level_2", CurrentData.GetMiniData().Lv);
		// The coordinates are joined as "x,y", e.g. "120,45", before formatting; RemoveListener
		// before AddListener keeps a single link handler across repeated InitView calls.
		m_location.text = GameUtils.ToCoordText(CurrentData.config.UVCoord[0] + "," + CurrentData.config.UVCoord[1]);
        m_location.onHrefClick.RemoveListener(OnJumpClick);
        m_location.onHrefClick.AddListener(OnJumpClick);
		m_strAttr = AddAttrModel.Instance.GetSociatyAddAttrByTownSid (CurrentData.config.id);

		// Disabled by default and enabled only in the abandon branch, so the defend and attack
		// icons do not respond to clicks.
		giveupBtn.enabled = false;
        string assetName = "Ui/SociatyAtlas/SociatyAtlas_RGB";
        string iconName = "";
		if (CurrentData.FightType == -1)
        {
            // Position is compared as an int, so only values 0 and 1 get the give-up control;
            // others hide the icon.
            if (CrossBattleModel.Inst.IsInServer == false && (int)SociatySystemModel.Inst.MySelf.Position < 2)
            {
				//放弃陈驰
				giveupBtn.enabled = true;
				iconName = CurrentData.InGiveUpTimer ? "icon_giveup_city_cancel" : "icon_giveup_city";
				
				GameUtils.JustAddOneButtonEvent(giveupBtn, delegate
				                                {
					// Starting an abandon is refused, in this order: no remaining give-up count,
					// protection still running (stateEndTime later than the current second), or
					// the city is fighting; each case shows a message and stops.
					if(CurrentData.InGiveUpTimer == false)
					{
						if(SociatySystemModel.Inst.MySociatyData.RemainGiveUpCityCount <= 0)
						{
							PopViewManager.Instance.ShowFloatView(Lang.get("SociatyCityItem_2"), 0.5f, 0);
							return;
						}

						if(CurrentData.state  == MapCityState.Protect && CurrentData.stateEndTime > TimeKit.GetSecondTime())
						{
							PopViewManager.Instance.ShowFloatView(Lang.get("SociatyCityItem_4"), 0.5f, 0);
							return;
                        }

                        if (CurrentData.state == MapCityState.Fighting)
                        {
                            PopViewManager.Instance.ShowFloatView(Lang.get("SociatyCityItem_10"), 0.5f, 0);
                            return;
                        }
                        // If a give-up entry already exists, its Arg holds the Position value of
                        // whoever started it; a player with a larger value is refused, e.g. self 1
                        // against 0. Without an entry, a new abandon is refused while the guild is
                        // already abandoning any city.
                        MSGQueueItemData miniCityDataMsg = CurrentData.GetMiniData().GiveUpQueue;
                        if (miniCityDataMsg != null)
                        {
                            int otherPisiton = (int)miniCityDataMsg.Arg;
                            if ((int)SociatySystemModel.Inst.MySelf.Position > otherPisiton)
                            {
                                var position = SociatySystemModel.GetPositionName(otherPisiton);
                                PopViewManager.Instance.ShowFloatView(Lang.get("SociatyCityItem_8", position), 0.5f, 0);
                                return;
                            }
                        }
                        else
                        {
                            if(SociatySystemModel.Inst.GetSelfSociatyAbandoningCityNum() > 0)
                            {
                                PopViewManager.Instance.ShowFloatView(Lang.get("SociatyCityItem_9"), 0.5f, 0);
                                return;
                            }
                        }

						PopViewManager.Instance.ShowConfirmView(Lang.get("SociatyCityItem_3"), Lang.get("Common_Title"), "", 
						                                        delegate(object[] args)
						                                        {
							GameNetBase.getNet<SociatySystemNet>().AbandonCity((int)CurrentData.config.id, delegate()
							                                                                   {
								// The timer is removed before InitView re-adds it, so the row
								// keeps one timer after the refresh.
								TimerManager.RemoveTimer(OnTimer);
								InitView(CurrentData, m_SociatyInfoWindow);
							});
						});
					}
					else
					{
                        if (CurrentData.state == MapCityState.Fighting)
                        {
                            PopViewManager.Instance.ShowFloatView(Lang.get("SociatyCityItem_11"), 0.5f, 0);
                            return;
                        }

						// Cancelling is allowed only when the player's Position value is at most
						// the starter's, e.g. 0 may cancel an abandon started by 1, but 1 may not
						// cancel one started by 0.
						var msg  = CurrentData.GetMiniData().GiveUpQueue;
						int otherPisiton = (int)msg.Arg;
						if((int)SociatySystemModel.Inst.MySelf.Position <= otherPisiton)
						{   // 取消放弃陈池
							PopViewManager.Instance.ShowConfirmView(Lang.get("SociatyCityItem_6"), Lang.get("Common_Title"), "", 
							                                        delegate(object[] args)
							                                        {
								GameNetBase.getNet<SociatySystemNet>().CancelAbandonCity((int)CurrentData.config.id, delegate()
								{
									TimerManager.RemoveTimer(OnTimer);
									InitView(CurrentData, m_SociatyInfoWindow);
								});
							});
						}
						else
						{
							var position = SociatySystemModel.GetPositionName(otherPisiton);
							PopViewManager.Instance.ShowFloatView(Lang.get("SociatyCityItem_8", position), 0.5f, 0);
							return;
						}
					}
				});
			}
			else
			{
				m_FightType.gameObject.SetActive(false);
			}
		}
        else if (data.FightType == 0)
        {
            iconName ="icon_defend";
            // Removing here before the AddTimer at the end of InitView leaves one registration for
            // this row.
            TimerManager.RemoveTimer(OnTimer);
        }
        else if (data.FightType == 1)
        {
            iconName = "icon_attack";
            TimerManager.RemoveTimer(OnTimer);
        }
        
		if(!string.IsNullOrEmpty(iconName))
        {
			m_FightType.gameObject.SetActive(true);
			// The image loads asynchronously; the native size is applied in the load callback once
			// the sprite is set.
			m_FightType.LoadImage(assetName, iconName, (img) =>
            	{
                 	img.SetNativeSize();
           		});
        }
        else
        {
            m_FightType.gameObject.SetActive(false);
        }

        // Running OnTimer once immediately makes the text correct before the first one-second
        // tick.
        OnTimer();
        TimerManager.AddTimer(1f, OnTimer, false, false, 0);
    }

	void OnTimer()
	{
		// The give-up countdown applies only to cities in the guild's own city list; any other
		// city shows its bonus text.
		if(SociatySystemModel.Inst.CityIdList.Contains(CurrentData.SID))
		{
			var msg  = CurrentData.GetMiniData().GiveUpQueue;
            if (msg == null)
            {
                m_add.text = m_strAttr;
                giveUpTimer.text = "";
                // With no give-up entry, the button state follows the guild-wide abandoning count,
                // matching the click check that refuses a second abandon.
                if (SociatySystemModel.Inst.GetSelfSociatyAbandoningCityNum() <= 0)
                {
                    giveupBtn.SetGrayWithInteractable(false);
                }
                else
                {
                    giveupBtn.SetGrayWithInteractable(true);
                }
            }
            else
            {
                m_add.text = "";
                giveUpTimer.text = Lang.get("SociatyCityItem_5", GameUtils.GetTimeChineseDescWithDay_2(msg.LeftTime,true));

                // A missing Arg hides the button and stops before the cast, so the Position
                // comparison below never sees null.
                if (msg.Arg == null)
                {
                    giveupBtn.gameObject.SetActive(false);
                    Log.Error("放弃陈驰 后台数据错误");
                    return;
                }
                int otherPisiton = (int)msg.Arg;
                // Same Position comparison as the cancel click, so the button's look matches
                // whether a cancel would be allowed.
                if ((int)SociatySystemModel.Inst.MySelf.Position <= otherPisiton)
                {
                    giveupBtn.SetGrayWithInteractable(false);
                }
                else
                {
                    giveupBtn.SetGrayWithInteractable(true);
                }
            }
		}
		else
		{
			m_add.text = m_strAttr;
			giveUpTimer.text = "";
		}
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		// Removing the timer here stops OnTimer from running on a destroyed row.
		TimerManager.RemoveTimer(OnTimer);
    }


    void OnJumpClick(string link)
    {
		ChatModel.Instance.OnClickSpecFuntion(link);
		ShowWindowManager.Instance.CloseUI(Def.eWindowType.SociatyInfoWindow);
	}
}
