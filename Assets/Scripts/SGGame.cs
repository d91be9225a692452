/*
 * Acts as the game's entry object and navigation hub over a GUIStackManager whose nodes are
 * SLGGUITreeComponent instances named by path segments. Goto takes a slash-separated path, merges
 * it with the current stack path, reuses the shared prefix through goToShortPath and attaches new
 * nodes for the rest. Only one switch runs at a time: while m_bIsGoing is set, later Goto calls
 * queue their path and callback. OnRecieveStageSwitch runs the finished switch's callback, clears
 * the flag and starts the next queued jump. Start preloads shared assets and opens the login root
 * view together with its overlay windows.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Thrift.Protocol;
using System.Text;
using YoukiaCore;
using YoukiaGame;
using System;
using ProtoBuf;
using YoukiaBridge.Net;
using YoukiaUnity.App;
using YoukiaUnity.Net;
using YoukiaUnity.Resource;
using FrameWork;
using YoukiaUnity.GUI.AorUI;
using YoukiaUnity.GUI.AorUI.Core;
using YoukiaUnity.Stage;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using YoukiaUnity.Binding;






public class SGGame : Game
{
	public static SGGame Instance;
	public EventSystem eventSystem;
	public static ErlArray BattleDataErlArray;
	
	public static BattleSystem.BattleData s_BattleData;

	public static List<string> BattleDebugCmd;

	public static bool IsBattleReport = false;

	/// <summary>
	/// ReportBattleRet reads -1 whenever IsBattleReport is false. Its setter accepts only 0 or 1
	/// and throws on any other value.
	/// </summary>
	static int mIsBattleWin = -1;
	public static int ReportBattleRet {
		get {
			if (IsBattleReport == false)
				return -1;

			return mIsBattleWin;
		}

		set {
			if (value != 0 && value != 1) {
				throw new Exception ("please input 0:win or 1:lose for value!");
			}
			mIsBattleWin = value;
		}
	
	}
	

	/// <summary>
	/// Builds a new login-page node on every read; the constructor reads it once to seed the stack
	/// manager.
	/// </summary>
	public override YoukiaGame.GUITreeComponent RootComponent {
		get { return new SLGGUITreeComponent (this, "TS_LoginPage");}
	}
	/// <summary>
	/// Uses an as cast, so this is null if _guiManager holds another manager type.
	/// </summary>
	public YoukiaGame.GUIStackManager GuiStackManager
	{
		get
		{
			return _guiManager as YoukiaGame.GUIStackManager;
		}
	}

	bool m_bIsGoing;
	bool m_bAddEvent;

	/// <summary>
	/// m_pathQueue and m_pendingCallBack are enqueued together in Goto and dequeued together here,
	/// so each waiting path keeps its own callback. m_switchCallBack holds the callbacks of
	/// switches already started.
	/// </summary>
	Queue<string> m_pathQueue = new Queue<string> ();
	Queue<CallBack> m_switchCallBack = new Queue<CallBack> ();
	Queue<CallBack> m_pendingCallBack = new Queue<CallBack> ();

	private List<object> commonResRef = new List<object>();

	
	GameObject m_UIMask;
	public SGGame ()
	{
		_guiManager = new GUIStackManager (RootComponent);
		m_bAddEvent = true;
	}
	public string GotoLastPath;
	/// <summary>
	/// Finishes the oldest started switch. It runs that switch's callback if there is one, clears
	/// m_bIsGoing, then replays the next queued Goto with setRoot false.
	/// </summary>
	public void OnRecieveStageSwitch(params object[] obj)
	{
		if (m_switchCallBack.Count > 0) {
			CallBack back = m_switchCallBack.Dequeue ();
			if (back != null) {
				back ();
			}
		}
		m_bIsGoing = false;
		if (m_pathQueue.Count > 0) {
			Goto (m_pathQueue.Dequeue (), false, m_pendingCallBack.Dequeue ());
		}
	}
	
	/// <summary>
	/// 返回上一个页面
	/// </summary>
	public void GotoBack()
	{
		Goto(GuiStackManager.GetLastComponent());
	}

	/// <summary>
	/// 返回上一级页面
	/// </summary>
	public void GotoParent()
	{
		CallBack cb = null;
		GotoParent (cb);
	}
	public void GotoParent(CallBack callBack)
	{
		GUITreeComponent temp = GuiStackManager.CurrentComponent.CurrentParent;
		if(temp == null)
			return;	
		Goto(temp.Name, false, callBack);
	}

	/// <summary>
	/// Collects the segments that are equal at the same index within the shorter array; A/B/D
	/// against A/B/C gives [A, B].
	/// </summary>
	private string[] getSamePath(ref string[] newPaths, ref string[] currentPaths)
	{
		List<string> tempSamePaths = new List<string> ();
		int minLength = newPaths.Length > currentPaths.Length ? currentPaths.Length : newPaths.Length;
		for (int i = 0; i < minLength; ++i) {
			if (newPaths [i] == currentPaths [i]) {
				tempSamePaths.Add (newPaths [i]);
			}
		}

		return tempSamePaths.ToArray ();
	}

	#region 页面跳转相关
	/// <summary>
	/// keyIndex is the last current segment found anywhere in newPath, and the current path is kept
	/// up to it. newPath's segments after its last matching segment are then appended. Current
	/// A/B/C with new X/C/D: keyIndex 2 keeps A/B/C, and C matches newPaths[1], so the result is
	/// A/B/C/D. If no segment is shared, the result is an empty string.
	/// </summary>
	private string getFinalPath(string newPath,string currentPath)
	{
		int index = -1;
		string[] newPaths = newPath.Split ('/');
		string[] currentPaths = GuiStackManager.CurrentPath.Split ('/');
		List<string> tempSamePaths = new List<string> ();

		int keyIndex = -1;
		for (int i = 0; i < currentPaths.Length; ++i) {
			for (int j = 0; j < newPaths.Length; ++j) {
				if(currentPaths[i] == newPaths[j])
				{
					keyIndex = i;
				}
			}
		}

		for (int i = 0; i <= keyIndex; ++i) {
			tempSamePaths.Add (currentPaths [i]);
		}
		for (int i = 0; i < tempSamePaths.Count; ++i) {
			for (int j = 0; j < newPaths.Length; ++j) {
				if(tempSamePaths[i] == newPaths[j])
				{
					index = j;
				}
			}
		}
		StringBuilder tempBuilder = new StringBuilder();
		for (int i = 0; i < tempSamePaths.Count; ++i) {
			
			tempBuilder.Append(tempSamePaths[i]);
			if(i < tempSamePaths.Count - 1)
				tempBuilder.Append("/");
		}

		if (index >= 0) {
			for (int i = index + 1; i < newPaths.Length; ++i) {
				tempBuilder.Append("/");
				tempBuilder.Append ( newPaths [i]);
			}
		}
				
		

		string aString = tempBuilder.ToString();
		return aString;
	}

	public void Goto(string path, bool setRoot = false, CallBack back = null)
	{
		// While a switch runs, the request waits with its callback until OnRecieveStageSwitch
		// replays it; its setRoot value is not kept.
		if(m_bIsGoing)
		{
			m_pathQueue.Enqueue ( path);
			m_pendingCallBack.Enqueue (back);
			return;	
		}

		// Repeating the last target only runs the callback through OnRecieveStageSwitch and leaves
		// the stack alone.
		if (GotoLastPath == path) {
			//跳转到相同界面时
			m_switchCallBack.Enqueue (back);
			OnRecieveStageSwitch();
			return;
		}

		m_switchCallBack.Enqueue (back);
		m_bIsGoing = true;
		string[] paths = path.Split ('/');

		// For multi-segment paths, GotoLastPath records only the final segment, taken before the
		// path is rewritten.
		if (paths != null && paths.Length > 1) {
			GotoLastPath = paths [paths.Length - 1];
			List<GUITreeComponent> children = null;

			 path =  getFinalPath (path,GuiStackManager.CurrentPath);
			paths = path.Split ('/');	
			 

			string[] currentPaths = GuiStackManager.CurrentPath.Split ('/');
			string[] samePaths = getSamePath (ref paths, ref currentPaths);




			// Moves back to the deepest shared segment without sending messages, and keeps that
			// node's former descendants for the final Goto.
			if (samePaths != null && samePaths.Length != 0) {
				children = goToShortPath (samePaths [samePaths.Length - 1],false,false);
			}



			// Attaches one new node per remaining segment to the current component; shared A/B
			// with path A/B/D/E attaches D and E.
			if (paths.Length > samePaths.Length) {

				int tempDiffLength = paths.Length - samePaths.Length;
				for (int i = 0; i < tempDiffLength; ++i) {
					GUITreeComponent b = new SLGGUITreeComponent (this, paths [samePaths.Length + i]);
					GuiStackManager.CurrentComponent.AttachChild (b);
				}


			}

			var temp = GuiStackManager.Goto (path, children,true);
			// On a null result the switch is finished here at once, so m_bIsGoing does not stay
			// set.
			if (temp == null) {
				OnRecieveStageSwitch ();
				return;
			}
		} else {
			List<GUITreeComponent> children = goToShortPath (path, setRoot ,true);
			
			GotoLastPath = path;		
		}


	}
	/// <summary>
	/// Jumps to a single node name. If it is the current node, the node is re-entered. If it
	/// appears in the current path, the stack is cut back to that prefix (current A/B/C with path B
	/// goes to A/B), and the node's descendants are returned. Otherwise a new child is attached and
	/// entered. setRoot makes the reached node the root in each branch.
	/// </summary>
	List<GUITreeComponent> goToShortPath(string path,bool setRoot = false,bool sendMsg = true)
	{
		
		if (GuiStackManager.CurrentComponent.Name == path) {
			var temp = GuiStackManager.Goto (path, null, sendMsg);
			if (setRoot == true)
				GuiStackManager.ResetRoot (GuiStackManager.CurrentComponent);
			if (temp == null) {
				OnRecieveStageSwitch ();
			}
			return null; 
		}
		string[] currentPaths = GuiStackManager.CurrentPath.Split ('/');


		for (int i = 0; i < currentPaths.Length; ++i) {
			if (currentPaths [i] == path) {
				string newPath = "";
				if (i == 0) {
					newPath = path;
				} else {

					for (int j = 0; j < i; ++j) {
						newPath += currentPaths[j];
						newPath += "/";
					}
					newPath += path;

				}

				GUITreeComponent b = GuiStackManager.GetNode(path);
				List<GUITreeComponent> children = null;
				if(b != null)
				{
					children = new List<GUITreeComponent>();
					GuiStackManager.GetChildNodeLoop(ref children,b);
				}

					GuiStackManager.Goto (newPath, children, sendMsg);
				
				// The reached component drops its children, but the returned list still holds
				// them.
				GuiStackManager.CurrentComponent.DetachChildren ();
				if (setRoot == true)
					GuiStackManager.ResetRoot (GuiStackManager.CurrentComponent);
				return children;
			}
		}
		GUITreeComponent c = new SLGGUITreeComponent (this, path);
		GuiStackManager.CurrentComponent.AttachChild (c);
		GuiStackManager.GotoChild (path, sendMsg);
		if (setRoot == true)
			GuiStackManager.ResetRoot (GuiStackManager.CurrentComponent);
		return null;
	}
	#endregion



	

	
	public override void Start()
	{
		
		Instance = this;

		eventSystem = GameObject.Find ("EventSystem").GetComponent<EventSystem> ();

        CacheCommomResources("Fonts/simkai");
        CacheCommomResources("Fonts/FZCKJW");
		CacheCommomResources("Ui/Common_New/Common_New_RGB");
		CacheCommomResources("Ui/Common_New/Common_New_Alpha");
	    CacheCommomResources("Ui/TagIcon/TagIcon2_RGB");
	    CacheCommomResources("Ui/TagIcon/TagIcon2_Alpha");
		CacheCommomResources("Ui/QualityAtlas/QualityAtlas_RGB");
		CacheCommomResources("Ui/QualityAtlas/QualityAtlas_Alpha");
        CacheCommomResources("Audio/SimpleButton");

        CreateRootView("TS_LoginPage",true);


		
		
		
	}

	/// <summary>
	/// After the named view opens, four windows open: guide, network tips, UI mask and marquee.
	/// Each is moved under UI layer 1 with alpha 1, or left where it is if that layer is missing.
	/// The mask window is stored through SetUIMask only when the layer exists.
	/// </summary>
	public void CreateRootView(string name, bool setRoot)
	{
		ShowWindowManager.Instance.OpenUI (name, setRoot, () => {
						ShowWindowManager.Instance.OpenUIWindow(Def.eWindowType.GuideView, (o)=>
						{
                            RectTransform parent = YKApplication.Instance.GetManager<AorUIManager>().GetLayerById(1);
                            if(parent == null)
                                return;
                            o.gameObject.transform.SetParent(parent.transform, false);
                            o.GetComponent<CanvasGroup>().alpha = 1f;
                        } , null);

                        ShowWindowManager.Instance.OpenUIWindow(Def.eWindowType.GameNetTips, (o) =>
                        {
                            RectTransform parent = YKApplication.Instance.GetManager<AorUIManager>().GetLayerById(1);
                            if (parent == null)
                                return;
                            o.gameObject.transform.SetParent(parent.transform, false);
                            o.GetComponent<CanvasGroup>().alpha = 1f;
                        }, null);

                        ShowWindowManager.Instance.OpenUIWindow(Def.eWindowType.UIMaskView, (o) =>
						{
                            RectTransform parent = YKApplication.Instance.GetManager<AorUIManager>().GetLayerById(1);
                            if (parent == null)
                                return;
                            o.gameObject.transform.SetParent(parent.transform, false);
                            o.GetComponent<CanvasGroup>().alpha = 1f;
							SetUIMask(o.gameObject);
                        }, null);
						ShowWindowManager.Instance.OpenUIWindow(Def.eWindowType.MarqueeView, (o) =>
						{
							RectTransform parent = YKApplication.Instance.GetManager<AorUIManager>().GetLayerById(1);
							if (parent == null)
								return;
							o.gameObject.transform.SetParent(parent.transform, false);
							o.GetComponent<CanvasGroup>().alpha = 1f;
						}, null);
		});
	}


	public override void Update()
	{
      
	}

	public void SetUIMask(GameObject go)
	{
		m_UIMask = go;
	}

	/// <summary>
	/// Clearing GotoLastPath keeps the next Goto after disposal from being taken as a repeat.
	/// </summary>
	public void OnDispose()
	{
		m_bIsGoing = false;
		m_bAddEvent = false;
		GotoLastPath = "";
	}
	public void OnReceiceLoadingFinish()
	{
	
        Main.Inst.GetManager<StageManager>().OnReceiveLoadingComplete();
    }

    //缓存所有通用资源
    //Resources.LoadAll会造成gameobject的材质丢失，所以直接硬编了
    void CacheCommomResources(string url)
    {
        // Every non-null loaded object is held in commonResRef.
        YKApplication.Instance.GetManager<ResourcesManager>().LoadObject(url, (o) =>
        {
            if (o != null)
            {
                if (this == null)
                {
                    if (o is GameObject)
                    {
                        UnityEngine.Object.Destroy((o as FResourceRefKeeper).gameObject);
                    }
                    return;
                }
                commonResRef.Add(o);
            }
        });
    }
}
