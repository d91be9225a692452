/*
 * Lets the player build a guild flag from three parts. The flag value is three decimal digits:
 * hundreds go to m_qidi, tens to m_bianwen and units to m_shouwen, e.g. 213 gives 2, 1 and 3. Each
 * part can be stepped with up/down buttons or a vertical swipe, wrapping within its config table.
 * Every step redraws that part's previous/current/next preview and rebuilds the flag through
 * SetIcon and SetFlag. OK saves the value, charging 50 Res_Rmb after confirmation and a server
 * call when the player is in a guild and the icon changed. Cancel restores the icon read when the
 * window opened.
 */
using UnityEngine;
using UnityEngine.UI;

using YoukiaUnity.App;
using YoukiaUnity.GUI.AorUI;
using YoukiaUnity.GUI.AorUI.events;
using YoukiaUnity.GUI.AorUI.layout;
using YoukiaCore;

public class SociatyEditFlagWindow : MonoSwitch
{
	// 强弟
	private int m_qidi = 1;
	// 边文
	private int m_bianwen = 1;
	// 首闻
	private int m_shouwen = 1;

	private AorWindowBase m_AorWindowBase;

	private Transform _back;
	private Transform m_currentSociatyFlag;
	private CallBack m_CallBack;
	/// <summary>
	/// Icon value read at Initialization; CancelBtn decodes it to restore the three parts.
	/// </summary>
	private int m_lastIcon;

	/// <summary>
	/// Swipe start and end points, shared by the slide listeners of all three parts.
	/// </summary>
	private Vector2  m_startPosition;
	private Vector2  m_endPosition;
	// Use this for initialization
	protected override void Initialization () 
	{
		base.Initialization ();
		m_AorWindowBase = transform.GetComponent<AorWindowBase>();

		AorButton closeBtn = transform.Find ("Window#/closeBtn").GetComponent<AorButton> ();
		GameUtils.JustAddOneButtonEvent (closeBtn, delegate 
		{
			ShowWindowManager.Instance.CloseUI(Def.eWindowType.SociatyEditFlagWindow);
		});

		// The caller's callback from StartArgs[0]; the as-cast gives null for any other type, and
		// OkBtn checks for null before calling it.
		m_CallBack = m_AorWindowBase.StartArgs [0] as CallBack;

		_back = transform.Find ("EditIconPanel/SociatyFlag/back");
		m_currentSociatyFlag = transform.Find ("EditIconPanel/SociatyFlag/iconRoot");
		m_lastIcon = SociatySystemModel.Inst.MySociatyData.Icon;

        ShowEditIconPanel ();
    }

	// 更换图标
	void ShowEditIconPanel()
	{
        Transform item = transform.Find ("EditIconPanel");

        item.gameObject.SetActive(true);

        Transform item0 = item.Find ("item0");
		Transform item1 = item.Find ("item1");
		Transform item2 = item.Find ("item2");

		int flag = SociatySystemModel.Inst.MySociatyData.Icon;
		// Digit split, e.g. 213: 213/100 = 2, (213%100)/10 = 1, (213%100)%10 = 3.
		m_qidi = flag / 100;
		m_bianwen = (flag % 100)/10;
		m_shouwen = (flag % 100) % 10;
		this.ShowItem<SociatySystemIconButtomConfig> (item0, 0);
		this.ShowItem<SociatySystemIconFigureConfig> (item1, 1);
		this.ShowItem<SociatySystemIconConfig> (item2, 2);

		SociatyData.SetFlag (m_currentSociatyFlag, flag);

		// Shared by every control: it rebuilds the flag preview from the three current values
		// after any step.
		CallBack callBack = delegate()
		{
			int icon = SociatySystemModel.Inst.MySociatyData.SetIcon(m_qidi, m_bianwen, m_shouwen);
			SociatyData.SetFlag(m_currentSociatyFlag, icon);
		};
		this.InitItem<SociatySystemIconButtomConfig> (item0, 0, callBack);
		this.InitItem<SociatySystemIconFigureConfig> (item1, 1, callBack);
		this.InitItem<SociatySystemIconConfig> (item2, 2, callBack);

		this.InitSlide<SociatySystemIconButtomConfig> (item0, 0, callBack);
		this.InitSlide<SociatySystemIconFigureConfig> (item1, 1, callBack);
		this.InitSlide<SociatySystemIconConfig> (item2, 2, callBack);

		AorButton btnOk = item.Find ("BtnOk").GetComponent<AorButton> ();
		GameUtils.JustAddOneButtonEvent (btnOk, OkBtn);

		AorButton btnCancel = item.Find ("BtnCancel").GetComponent<AorButton> ();
		GameUtils.JustAddOneButtonEvent (btnCancel, CancelBtn);
	}
		

	void OkBtn()
	{
		int _icon = SociatySystemModel.Inst.MySociatyData.SetIcon (m_qidi, m_bianwen, m_shouwen);

		// The paid path runs only in a guild with a changed icon; otherwise the value is stored
		// locally and the window closes without a request.
		if(SociatySystemModel.Inst.HasSociaty() && _icon != SociatySystemModel.Inst.MySociatyData.Icon)
        {
			// The 50-coin balance is checked before the confirmation popup; a short balance only
			// shows a message.
			if(PlayerModel.Inst.CheckCoinEnough (ResType.Res_Rmb, 50))
            {
				PopViewManager.Instance.ShowPopView(Lang.get("SociatyEditFlagWindow_1"), "", "", "", delegate(object[] args)
				                                    {
					GameNetBase.getNet<SociatySystemNet>().ChangeFlag(_icon, delegate()
                          	{
                        		// Icon, the caller's callback, closing and the local coin use all
                        		// happen only after ChangeFlag succeeds.
                        		SociatySystemModel.Inst.MySociatyData.Icon = _icon;

                        		if(m_CallBack != null)
                            		m_CallBack();

                        		ShowWindowManager.Instance.CloseUI(Def.eWindowType.SociatyEditFlagWindow);

								PlayerModel.Inst.UseCoinResource(ResType.Res_Rmb, 50);
                        	});
				}, null, ResType.Res_Rmb, 50);
			}
			else
			{
				PopViewManager.Instance.ShowFloatView(Lang.get ("Receive_error_ld_lib_draw_rmb"),0.5f,0);
			}
		}
		else
		{
			SociatySystemModel.Inst.MySociatyData.Icon = _icon;

			if(m_CallBack != null)
				m_CallBack();

			ShowWindowManager.Instance.CloseUI(Def.eWindowType.SociatyEditFlagWindow);
		}
	}

	void CancelBtn()
	{
		m_qidi = m_lastIcon / 100;
		// (m_lastIcon/10) % 10 gives the same tens digit as (flag % 100)/10 used when the panel
		// opens, e.g. 213 gives 1 either way.
		m_bianwen = (m_lastIcon/10) % 10;
		m_shouwen = m_lastIcon % 10;

		ShowEditIconPanel ();
	}

	void ShowItem<T>(Transform item, int type) where T : Config
	{
		AorRawImage icon = item.Find ("icon").GetComponent<AorRawImage> ();
		AorRawImage last = item.Find ("icon/last").GetComponent<AorRawImage> ();
		AorRawImage next = item.Find ("icon/next").GetComponent<AorRawImage> ();

		int type_1 = 0;
		if(type == 0)
		{
			type_1 = m_qidi;
		}
		else if(1 == type)
		{
			type_1 =  m_bianwen;
		}
		else if(2 == type)
		{
			type_1 = m_shouwen;
		}

		T[] configs = ConfigManager.Instance.GetConfigDic<T>();
		// Valid ids run from 1 to Length-1, and the neighbours wrap: with 5 configs, current 1
		// shows 4 as last and 2 as next, and current 4 shows 1 as next.
		int lastId = type_1 - 1;
		lastId = lastId < 1 ? configs.Length - 1 : lastId;
		T config_last = ConfigManager.Instance.GetConfigFromDic<T> ((long)lastId);
		last.LoadImage (config_last.describe);

		T config = ConfigManager.Instance.GetConfigFromDic<T> ((long)type_1);
		icon.LoadImage (config.describe);

		int nextId = type_1 + 1;
		nextId = nextId >= configs.Length ? 1 : nextId;
		T config_next = ConfigManager.Instance.GetConfigFromDic<T> ((long)nextId);
		next.LoadImage (config_next.describe);
	}

	void InitItem<T>(Transform item, int type, CallBack callBack) where T : Config
	{
		AorButton btnUp = item.Find ("BtnUp").GetComponent<AorButton>();
		AorButton btnDown = item.Find ("BtnDown").GetComponent<AorButton>();

		int _type = 0;
		if(type == 0)
		{
			_type = m_qidi;
		}
		else if(1 == type)
		{
			_type = m_bianwen;
		}
		else if(2 == type)
		{
			_type = m_shouwen;
		}

		GameUtils.JustAddOneButtonEvent (btnUp, delegate 
		{
			T[] configs = ConfigManager.Instance.GetConfigDic<T>();

			// The current value is re-read at click time because a swipe or the other button may
			// have changed this part since the handler was added.
			_type = type == 0 ? m_qidi : 1 == type ? m_bianwen : 2 == type ? m_shouwen : _type;
			_type = _type + 1;
			// Stepping up past the last id wraps to 1, e.g. 4 becomes 1 with 5 configs.
			_type = _type >= configs.Length ? 1 : _type;
			if(type == 0)
			{
				m_qidi = _type;
			}
			else if(1 == type)
			{
				m_bianwen = _type;
			}
			else if(2 == type)
			{
				m_shouwen  = _type;
			}
			this.ShowItem<T> (item, type);

			if(callBack != null)
				callBack();
		});

		GameUtils.JustAddOneButtonEvent (btnDown, delegate 
		{
			T[] configs = ConfigManager.Instance.GetConfigDic<T>();

			_type = type == 0 ? m_qidi : 1 == type ? m_bianwen : 2 == type ? m_shouwen : _type;
			_type = _type - 1;
			// Stepping down below 1 wraps to the last id, e.g. 1 becomes 4 with 5 configs.
			_type = _type < 1 ? configs.Length - 1 : _type;

			if(type == 0)
			{
				m_qidi = _type;
			}
			else if(1 == type)
			{
				m_bianwen  = _type;
			}
			else if(2 == type)
			{
				m_shouwen  = _type;
			}
			this.ShowItem<T> (item, type);
			if(callBack != null)
				callBack();
		});
	}
	
	void InitSlide<T>(Transform item, int type, CallBack callBack) where T : Config
	{
		// This starting value is used only as the fallback when type is not 0, 1 or 2.
		int _type = 0;
		if(type == 0)
		{
			_type = m_qidi;
		}
		else if(1 == type)
		{
			_type = m_bianwen;
		}
		else if(2 == type)
		{
			_type = m_shouwen;
		}

		AorUIEventListener aorUIEventListener = item.Find ("SlidePanel").GetComponent<AorUIEventListener> ();
		// Listeners are cleared so that rebuilding the panel (e.g. after Cancel) leaves one
		// handler per event.
		aorUIEventListener.onEventDown.RemoveAllListeners ();
		aorUIEventListener.onEventUp.RemoveAllListeners ();
		aorUIEventListener.onEventDown.AddListener (delegate(GameObject go, UnityEngine.EventSystems.PointerEventData pd) 
        {
			m_startPosition = pd.position;
		});
		aorUIEventListener.onEventUp.AddListener (delegate(GameObject go, UnityEngine.EventSystems.PointerEventData pd) 
		{
			float offset = 50;

			m_endPosition = pd.position;
			_type = type == 0 ? m_qidi : 1 == type ? m_bianwen : 2 == type ? m_shouwen : _type;
			// The vertical distance is measured; a move of more than 50 units counts as a swipe,
			// e.g. y 300 to 220 gives -80 and steps back one id, and an upward move steps forward.
			float xOffset = m_endPosition.y - m_startPosition.y;

			if(Mathf.Abs(xOffset) > offset)
			{
				if(xOffset < 0)
				{
					T[] configs = ConfigManager.Instance.GetConfigDic<T>();
					
					_type = _type - 1;
					_type = _type < 1 ? configs.Length - 1 : _type;
					if(type == 0)
					{
						m_qidi = _type;
					}
					else if(1 == type)
					{
						m_bianwen = _type;
					}
					else if(2 == type)
					{
						m_shouwen  = _type;
					}
					this.ShowItem<T> (item, type);

					if(callBack != null)
						callBack();
				}
				else
				{
					T[] configs = ConfigManager.Instance.GetConfigDic<T>();
					
					_type = _type + 1;
					_type = _type >= configs.Length ? 1 : _type;
					if(type == 0)
					{
						m_qidi = _type;
					}
					else if(1 == type)
					{
						m_bianwen = _type;
					}
					else if(2 == type)
					{
						m_shouwen  = _type;
					}
					this.ShowItem<T> (item, type);
					
					if(callBack != null)
						callBack();
				}
			}

			// Both points are reset after every release, whether or not it counted as a swipe.
			m_startPosition = Vector3.zero;
			m_endPosition = Vector3.zero;
		});
	}

	protected override void OnUpdate ()
	{
		base.OnUpdate ();

		if(null != _back)
		{
			// The flag background turns 10 degrees per second around z, scaled by frame time.
			Vector3 rot = _back.localRotation.eulerAngles;
			rot.z += Time.deltaTime * 10.0f;
			_back.localRotation= Quaternion.Euler(rot);
		}
	}
}
