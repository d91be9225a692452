/*
 * Builds the window for choosing background music for duel viewing from the DuelLookAudioBGConfig
 * entries. On setup it copies the configs, drops entries whose path repeats, and loads the saved
 * selection from DuelLookManager. It then fills a scroll list whose rows are drawn by RefreshItem.
 * Clicking a row or searching by exact description changes the selected index. Closing writes that
 * index back to DuelLookManager, plays the chosen track, runs the stored callback and closes the
 * window.
 */
using YoukiaUnity.App;
using UnityEngine;
using YoukiaUnity.GUI.AorUI.layout;
using UnityEngine.UI;
using System.Collections.Generic;
using YoukiaUnity.Audio;
using System.Linq;
using YoukiaCore;

public class DuelLookAudioBGConfig : Config
{
    [ConfigCommentAttribute("音效路径")]
    public readonly string path;

    public DuelLookAudioBGConfig() { }
}

/// <summary>
/// One row of the music list. It shows its index and the config's description.
/// </summary>
public class DuelLookAudioBGItem : MonoSwitch
{
    private Text mIndex;
    private Text mName;
    private DuelLookAudioBGConfig mAudioBgConfig;
    private int mPosition;

    public override void OnAwake()
    {
        base.OnAwake();
        mIndex = transform.Find("Index/Writing").GetComponent<Text>();
        mName = transform.Find("Name").GetComponent<Text>();
    }

    /// <summary>
    /// The index is the position in the filtered list, which is also what the window stores as its
    /// selection.
    /// </summary>
    public void InitData(int _Index, DuelLookAudioBGConfig _AudioBGConfig)
    {
        mPosition = _Index;
        mAudioBgConfig = _AudioBGConfig;
        mIndex.text = mPosition.ToString();
        mName.text = mAudioBgConfig.describe;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
    }
}

public class DuelLookAudioBGWindow : MonoSwitch
{
    private AorWindowBase mAorWindowBase;
    private AorButton mCloseBtn;
    /// <summary>
    /// 当前选中的背景音乐的位置
    /// </summary>
    private int mCurrentIndex;

    /// <summary>
    /// 背景音乐目录
    /// </summary>
    private List<DuelLookAudioBGConfig> mAudioBGConfigS;

    private CallBack mCallBack;

    /// <summary>
    /// 背景音乐滑动列表
    /// </summary>
    private MyScrollList mSceneScrollList;
    private Transform mSceneContent;
    private GameObject mSceneItemPref;


    private AorInputField mSearchInputField;
    private AorButton mSearchBtn;


    /// <summary>
    /// 当前选中的背景音乐
    /// </summary>
    private int mCurrentSelectIndex
    {
        get
        {
            return mCurrentIndex;
        }
        set
        {
            if (mCurrentIndex != value)
            {
                mCurrentIndex = value;
            }
        }
    }

    public override void OnAwake()
    {
        base.OnAwake();
        mSceneScrollList = transform.Find("ScenePanel").GetComponent<MyScrollList>();
        mSceneContent = transform.Find("ScenePanel/Content");
        mSceneItemPref = transform.Find("ScenePanel/ItemPref").gameObject;

        mSearchInputField = transform.Find("Search/InputField").GetComponent<AorInputField>();
        mSearchBtn = transform.Find("Search/SearchBtn").GetComponent<AorButton>();

        mCloseBtn = transform.Find("CloseBtn").GetComponent<AorButton>();

    }

    protected override void Initialization()
    {
        base.Initialization();
        mAorWindowBase = transform.GetComponent<AorWindowBase>();

        // Filtering must run before InitScenePanel, because the scroll list is sized from the
        // filtered list.
        FilterSceneShow();
        InitScenePanel();
        mCloseBtn.onClick.AddListener(OnCloseBtn);

        mSearchBtn.onClick.AddListener(OnSearchBtn);
    }

    private void FilterSceneShow()
    {
        mAudioBGConfigS = ConfigManager.Instance.GetConfigDic<DuelLookAudioBGConfig>().ToList();
        List<int> tempPath = new List<int>();
        // Walks backwards so RemoveAt does not shift entries not yet visited. The last occurrence
        // of each path is kept: paths [a, b, a] become [b, a].
        for (int i = mAudioBGConfigS.Count - 1; i >= 0; i--)
        {
            // Paths are compared by their string hash codes, not by the strings themselves.
            int _pathName = mAudioBGConfigS[i].path.GetHashCode();
            if (tempPath.Contains(_pathName))
            {
                mAudioBGConfigS.RemoveAt(i);
            }
            else
            {
                tempPath.Add(_pathName);
            }
        }
        mCurrentSelectIndex = YKApplication.Instance.GetManager<DuelLookManager>().AudioBGId;
    }

    private void InitScenePanel()
    {
        GameUtils.ClearChildren(mSceneContent);
        // Passes the saved selection so the list starts positioned at that entry.
        mSceneScrollList.StartUpdataDragInfo(mAudioBGConfigS.Count, RefreshItem, null, mCurrentSelectIndex);
    }

    private void RefreshItem(Transform _Transform, int _Index)
    {
        var tempItem = _Transform.GetComponent<DuelLookAudioBGItem>();
        tempItem.InitData(_Index, mAudioBGConfigS[_Index]);
        var Mask = _Transform.Find("CheckBtn").GetComponent<YoukiaUnity.GUI.AorUI.events.AorUIEventListener>();
        // Listeners are cleared before adding, so a row transform that is refreshed again does not
        // pile up click handlers.
        Mask.onEventClick.RemoveAllListeners();
        Mask.onEventClick.AddListener((a, b) =>
        {
            mCurrentSelectIndex = _Index;
            // Redraws every visible row, so the check mark moves from the old row to the new one.
            mSceneScrollList.RefreshAllShowItem();
        });

        // Only the selected row shows its Check mark; every other row has it switched off, which
        // resets reused rows.
        if (mCurrentSelectIndex == _Index)
        {
            _Transform.Find("Check").gameObject.SetActive(true);
        }
        else
        {
            _Transform.Find("Check").gameObject.SetActive(false);
        }
    }

    private void OnSearchBtn()
    {
        for (int i = 0; i < mAudioBGConfigS.Count; i++)
        {
            // Needs an exact, full match with the description; the first match wins and the list
            // scrolls to it.
            if (mSearchInputField.text == mAudioBGConfigS[i].describe)
            {
                mCurrentSelectIndex = i;
                mSceneScrollList.ResetItemListShow(i, 0, 0);
                return;
            }
        }
        // Shown only when no description matches.
        PopViewManager.Instance.ShowFloatView(Lang.Get("DuelLookAudioBGWindow_1"));
    }

    private void OnCloseBtn()
    {
        // The selection is saved and played only when the window closes, not each time a row is
        // clicked.
        YKApplication.Instance.GetManager<DuelLookManager>().AudioBGId = mCurrentSelectIndex;
        YKApplication.Instance.GetManager<AudioManager>().PlayMusic(mAudioBGConfigS[mCurrentSelectIndex].path);
        Log.Warning(mAudioBGConfigS[mCurrentSelectIndex].describe + "$$$$$$$$$$$$$$$$$$$$$$$$$$$$$$$$$$$$$$$$$$$$$$");
        if (mCallBack != null)
        {
            // The callback is cleared after running, so it fires at most once.
            mCallBack();
            mCallBack = null;
        }

        ShowWindowManager.Instance.CloseUI(Def.eWindowType.DuelLookAudioBGWindow);

    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
    }
}
