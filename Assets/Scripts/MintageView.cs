/*
 * Drives the minting window for one building, whose sid arrives as the first start argument.
 * Depending on MintageModel it shows one of three sub panels: Use while idle, State while a job
 * still has time left, and Get once the job's time is up. The panel wrappers send their clicks
 * back through the public OnBtn methods. Building level events, the Mintage_Over event, request
 * callbacks and a timer registered with 1f all lead to UpdateView or a panel switch. OnDestroy
 * undoes the timer and both event registrations made in Initialization.
 */
using UnityEngine;
using YoukiaUnity.GUI.AorUI.layout;
using YoukiaUnity.GUI.Command;
using DG.Tweening;
using YoukiaCore;
using YoukiaUnity.GUI;
using LitJson;
using YoukiaUnity.GUI.AorUI.events;
using YoukiaUnity.GUI.AorUI.Core;
using YoukiaUnity.App;
using UnityEngine.UI;
using YoukiaUnity;

public class MintageView : YoukiaUnity.GUI.GuiTreeController
{
	private UnityEngine.UI.Text m_txtLevel;
	private UnityEngine.GameObject m_objTogGroup;
	private UnityEngine.GameObject m_objIcon;
	private AorRawImage m_imgBg;
	private UnityEngine.UI.Toggle[] m_togType = new UnityEngine.UI.Toggle[4];
	private UnityEngine.UI.Text[] m_txtType = new UnityEngine.UI.Text[4];
	private AorImage[] m_imgType = new AorImage[4];
	private UnityEngine.GameObject[] m_objIcon_Res = new UnityEngine.GameObject[4];
	private MintageType m_nCurType = MintageType.Forage;
	private UnityEngine.GameObject m_objUse;
	private MintageView_Use m_kUse;
	private UnityEngine.GameObject m_objState;
	private MintageView_State m_kState;
	private UnityEngine.GameObject m_objGet;
	private MintageView_Get m_kGet;
	public long m_nCurBuildingSid;
	private int m_nCurBuildingLevel;
	private MintageModel m_kModel;
	private MintageConfig m_nConfig;
	private MSGQueueItemData m_nQueueData;
	protected override void Initialization()
	{
		base.Initialization();

		m_txtLevel = GameUtils.GetChild<UnityEngine.UI.Text>(this.gameObject, "Info/Lv/Txt_Level");
		m_imgBg = GameUtils.GetChild<AorRawImage>(this.gameObject, "Info/Background/Img_Bg");
		m_imgBg.LoadImage("Textures/bg/Bg_Mintage");
		m_objTogGroup = GameUtils.GetChild(this.gameObject, "Info/Tab");
		m_objIcon = GameUtils.GetChild(this.gameObject, "Info/Icon");
		// Tabs and icons are numbered 1 to 4 in the hierarchy, matching the MintageType values
		// used by OnTog and UpdateIcon.
		for(int i=0;i<4;i++)
		{
		    // Each iteration gives the listener a fresh local to capture. Capturing i directly
		    // would hand every tab the loop's final value.
		    int index = i + 1;
		    m_togType[i] = GameUtils.GetChild<UnityEngine.UI.Toggle>(this.gameObject, string.Format("Info/Tab/{0}", index));
			m_togType[i].onValueChanged.AddListener((value) =>{
				 OnTog(value, index);
			});
			m_txtType[i] = GameUtils.GetChild<UnityEngine.UI.Text>(this.gameObject, string.Format("Info/Tab/{0}/Label", index));
            m_objIcon_Res[i] = GameUtils.GetChild(m_objIcon, index.ToString());
            m_imgType[i] = GameUtils.GetChild<AorImage>(this.gameObject, string.Format("Info/Icon/{0}", index));
            m_imgType[i].LoadImage("Ui/MintageView/Atlas_MintageView_RGB", string.Format("Bg_Mintage_Res_{0}", i + 1), null ,"Ui/MintageView/Atlas_MintageView_Mat");
		}
		AorButton btnClose = GameUtils.GetChild<AorButton>(this.gameObject, "Info/closeBtn");
		btnClose.onClick.AddListener(OnBtnCloceClick);

		m_objUse = GameUtils.GetChild(this.gameObject, "Info/Use");
        m_kUse = new MintageView_Use(m_objUse, this);
        m_objState =GameUtils.GetChild(this.gameObject, "Info/State");
        m_kState = new MintageView_State(m_objState, this);
        m_objGet = GameUtils.GetChild(this.gameObject, "Info/Get");
        m_kGet = new MintageView_Get(m_objGet, this);

		m_kModel = MintageModel.Instance;
		object[] args = ShowWindowManager.Instance.GetStartArgs(Def.eWindowType.MintageView);
		// The start argument must be a boxed long, because unboxing to long throws
		// InvalidCastException for other numeric types.
		m_nCurBuildingSid = (long)args[0];
		m_nCurBuildingLevel = BuildingManager.Inst.GetBuildingLv((BuildingSID)m_nCurBuildingSid);
		// m_nConfig follows the building level and supplies the ratio that decides which tabs are
		// enabled.
		m_nConfig = m_kModel.GetConfig(m_nCurBuildingLevel);
		Main.Inst.GlobalEvent.AddEvent(eNameUI.HasBuilded, OnReceiveBuildingLvUpdate);
		Main.Inst.GlobalEvent.AddEvent(eName.Mintage_Over, OnReceiveMintageOver);
		TimerManager.AddTimer(1f, OnTimer);
		AorButton.IsDisableAllBtn = false;
		UpdateView();
	}

	private void OnReceiveBuildingLvUpdate(params object[] args)
	{
		if(args != null && args.Length >= 2)
		{
			// args[1] must be the building sid as a long, and events for other buildings are
			// ignored.
			long tempSid = (long)args[1];
			if(tempSid == m_nCurBuildingSid)
			{
				m_nCurBuildingLevel = BuildingManager.Inst.GetBuildingLv((BuildingSID)m_nCurBuildingSid);
				m_nConfig = m_kModel.GetConfig(m_nCurBuildingLevel);
				UpdateView();
			}
		}
	}

	private void OnReceiveMintageOver(params object[] args)
	{
		UpdateView();
	}

	private void UpdateView()
	{
	    // There are three states. No job shows Use for m_nCurType. A job with LeftTime above zero
	    // shows State. A job whose time has run out shows Get and hides the resource icon.
	    if(m_kModel.IsMintaging(m_nCurBuildingSid))
	    {
	        m_nQueueData = m_kModel.GetMintagingData(m_nCurBuildingSid);
	        if(m_nQueueData.LeftTime > 0)
	        {
    	        m_kUse.Hide();
	            m_kState.Show(m_nCurBuildingSid, m_nCurBuildingLevel);
	            m_kGet.Hide();
				m_objIcon.SetActive(true);
    	    }
	        else
	        {
	            m_kUse.Hide();
    	        m_kState.Hide();
    	        m_kGet.Show(m_nCurBuildingSid);
				m_objIcon.SetActive(false);
	        }
	    }
	    else
	    {
	        // Cleared so OnTimer does nothing while no job is running.
	        m_nQueueData = null;
	        m_kUse.Show(m_nCurType, m_nCurBuildingLevel);
	        m_kState.Hide();
	        m_kGet.Hide();
			m_objIcon.SetActive(true);
	    }
		UpdateIcon();
		UpdateTogGroup();
	}

	private void UpdateTogGroup()
	{
	    for(int i=0;i<m_txtType.Length;i++)
	    {
	        // Each tab label shows the name and the player's current amount of the resource that
	        // belongs to MintageType i+1.
	        ResType type = m_kModel.GetResTypeByMintageType((MintageType)(i+1));
	        long count = PlayerModel.Inst.GetCoinCount(type);
	        m_txtType[i].text = string.Format("{0}:{1}",GameUtils.GetResChineseNameByType(type), GameUtils.ResCountToString(count, false));
	    }
	    // While a job runs, every tab is locked and grayed. Otherwise each tab is enabled only if
	    // CheckEnableMintage allows that type at the current config's ratio.
	    if(m_kModel.IsMintaging(m_nCurBuildingSid))
	    {
			for(int i=0;i<m_togType.Length;i++)
			{
				m_togType[i].interactable = false;
				GrayManager.SetGaryWithAllChildren(m_togType[i].transform, true);
			}
	    }
	    else
	    {
			var valide = false;
			for(int i=0;i<m_togType.Length;i++)
			{
				valide = m_kModel.CheckEnableMintage((MintageType)(i+1), m_nConfig.ratio);
				m_togType[i].interactable = valide;
				GrayManager.SetGaryWithAllChildren(m_togType[i].transform, !valide);
			}
	    }
	}

	private void OnTimer()
	{
	    // Acts only while a job is cached and the State panel is visible. Once LeftTime reaches
	    // zero, it swaps State for Get without a full UpdateView.
	    if(m_nQueueData != null)
	    {
	        if(m_objState.activeSelf)
	        {
	            if(m_nQueueData.LeftTime > 0)
	                m_kState.OnTimer();
	            else
	            {
	                m_kState.Hide();
	                m_kGet.Show(m_nCurBuildingSid);
	            }
	        }
	    }
	}

	private void OnTog(bool value, int index)
	{
	    // Toggles also report being switched off, so only the tab turning on (value true) changes
	    // the current type.
	    if(!value)
	    {
	        return;
	    }
		m_nCurType = (MintageType)index;
		UpdateView();
	}

	private void UpdateIcon()
	{
		for(int i = 0; i < 4;i++)
		{
			// Shows only the icon whose tab number equals m_nCurType; for example, type 2
			// activates array index 1.
			if(i + 1 == (int)m_nCurType)
			{
				m_objIcon_Res[i].SetActive(true);
			}
			else
			{
				m_objIcon_Res[i].SetActive(false);
			}
		}
	}

	public void OnBtnMintageClick(int num)
	{
	    // Each request passes UpdateView as its callback so the panels follow the new job state.
	    m_kModel.SendStartMintage(m_nCurBuildingSid, m_nCurBuildingLevel, num, m_nCurType, ()=>{
	        UpdateView();
	    });
	}

	public void OnBtnGetClick()
	{
	    m_kModel.SendFinishMintage(m_nCurBuildingSid, ()=>{
	        UpdateView();
	    });
	}

	public void OnBtnCancelClick()
	{
	    // Needs a running job, because it reads m_nQueueData set by UpdateView. The value sent is
	    // the job's end time, StartTime plus NeedTime.
	    m_kModel.SendCancelMintage(m_nCurBuildingSid, m_nQueueData.StartTime + m_nQueueData.NeedTime, ()=>{
	        UpdateView();
	    });
	}

	private void OnBtnCloceClick()
	{
		ShowWindowManager.Instance.CloseUI(Def.eWindowType.MintageView, null);
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		// Removes the timer and both listeners added in Initialization.
		TimerManager.RemoveTimer(OnTimer);
        Main.Inst.GlobalEvent.RemoveEvent(eName.Mintage_Over, OnReceiveMintageOver);
        Main.Inst.GlobalEvent.RemoveEvent(eNameUI.HasBuilded, OnReceiveBuildingLvUpdate);
	}
}

/// <summary>
/// Wraps the Get panel shown once a job's time is up. It loads its background in the constructor
/// and forwards the claim button to the parent view.
/// </summary>
public class MintageView_Get
{
    private UnityEngine.GameObject m_objWgt;
    private MintageView m_parent;
    private UnityEngine.UI.Text m_txtCoin;
    private AorButton m_btnGet;
	private AorImage m_imgBg;
    public MintageView_Get(UnityEngine.GameObject obj, MintageView parent)
    {
        m_objWgt = obj;
        m_parent = parent;
        m_txtCoin = GameUtils.GetChild<UnityEngine.UI.Text>(m_objWgt, "Coin/Text");
		m_imgBg = GameUtils.GetChild<AorImage>(m_objWgt, "Bg");
        m_btnGet = GameUtils.GetChild<AorButton>(m_objWgt, "Btn_Get");
        m_btnGet.onClick.AddListener(OnBtnGetClick);

		m_imgBg.LoadImage("Ui/MintageView/Atlas_MintageView_RGB", "Bg_Mintage_Box", null, "Ui/MintageView/Atlas_MintageView_Mat");
    }

    public void Show(long buildSid)
    {
        m_objWgt.SetActive(true);
        MSGQueueItemData queueItem = MintageModel.Instance.GetMintagingData(buildSid);
        // The job's Arg must be an object array whose first element is the gold amount as a boxed
        // int.
        object[] args = queueItem.Arg as object[];
        int goldCount = (int)args[0];
        m_txtCoin.text = GameUtils.ResCountToString(goldCount, false);
    }

    public void Hide()
    {
        m_objWgt.SetActive(false);
    }

    private void OnBtnGetClick()
    {
        m_parent.OnBtnGetClick();
    }
}
