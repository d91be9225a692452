/*
 * Shows a guild score target as "score/target" text, tinted by whether the target is reached, plus
 * a state marker and a non-draggable list of reward items. InitView fills all of these from the
 * guild rank data and the rank definition. From Start on, global ActivityScoreUpdate events
 * rewrite the text with the score they carry, and OnDestroy unregisters the listener.
 */
using UnityEngine;
using YoukiaUnity.App;
using YoukiaCore;
using UnityEngine.UI;

public class SociatyScoreActivityItem : MonoBehaviour {
    private string _atlas = "Ui/Activity/Activity2_RGB";
    /// <summary>
    /// Tint for a score below the target.
    /// </summary>
    private Color _color1 = new Color(252f / 255f, 80f / 255f, 78f / 255f);
    /// <summary>
    /// Tint for a score at or above the target.
    /// </summary>
    private Color _color2 = new Color(128f / 255f, 176f / 255f, 92f / 255f);
    AorImage m_State;
    UnityEngine.UI.Text m_scoreText;
    MyScrollList m_MyScrollList;
    ScrollRect m_ScrollRect;
    ActivityDataSociatyRank m_ActivityDataSociatyRank;
    ActivityRankData m_ActivityRankData;

    Transform m_Transform;
    void Awake()
    {
        m_Transform = transform;
        m_State = m_Transform.Find("State").GetComponent<AorImage>();
        m_scoreText = m_Transform.Find("tittleBack/Text").GetComponent<UnityEngine.UI.Text>();
        m_MyScrollList = m_Transform.Find("ScrollList").GetComponent<MyScrollList>();
        m_ScrollRect = m_Transform.Find("ScrollList").GetComponent<ScrollRect>();
        // Disabling ScrollRect stops dragging; MyScrollList still creates and fills the cells.
        m_ScrollRect.enabled = false;


    }

    void Start()
    {
        Main.Inst.GlobalEvent.AddEvent(eName.ActivityScoreUpdate, ActivityScoreUpdate);

    }
    /// <summary>
    /// args[0] must be a boxed int, and any other type throws on unboxing. InitView must already
    /// have stored both data objects, because they are read here.
    /// </summary>
    void ActivityScoreUpdate(params object[] args)
    {
        int score = (int)args[0];

        // For example, a score of 80 against Num1 100 shows "80" in _color1 followed by "/100",
        // while 100 or more uses _color2.
        m_scoreText.text = Lang.get("PersonScoreActivityItem_1") + ColorTools.HandlerTextAddColor(score >= m_ActivityRankData.Num1 ? _color2 : _color1, score.ToString()) + "/" + m_ActivityRankData.Num1;
        // The marker follows the stored CurrentScore, not the score carried by the event.
        m_State.gameObject.SetActive(m_ActivityDataSociatyRank.CurrentScore >= m_ActivityRankData.Num1);
    }
    public void InitView(ActivityDataSociatyRank data, ActivityRankData data1)
    {
        this.m_ActivityDataSociatyRank = data;
        this.m_ActivityRankData = data1;

        m_scoreText.text = Lang.get("PersonScoreActivityItem_1") + ColorTools.HandlerTextAddColor(m_ActivityDataSociatyRank.CurrentScore >= m_ActivityRankData.Num1 ? _color2 : _color1, m_ActivityDataSociatyRank.CurrentScore.ToString()) + "/" + m_ActivityRankData.Num1;
        m_State.gameObject.SetActive(m_ActivityDataSociatyRank.CurrentScore >= m_ActivityRankData.Num1);
        // Creates one BagItem cell per PreAwardDataList entry and fills each through RefreshItem,
        // starting at index 0.
        m_MyScrollList.StartUpdataDragInfo(m_ActivityRankData.PreAwardDataList.Count, this.RefreshItem, "TSUprefabs/Common/Items/BagItem", 0);
    }
    /// <summary>
    /// index indexes PreAwardDataList; each cell is scaled to 0.8, gets an ItemData built from the
    /// award's sid and num, and hides its name.
    /// </summary>
    void RefreshItem(Transform Trns, int index)
    {
        Trns.localScale = Vector3.one * 0.8f;
        ItemPref item = Trns.GetComponent<ItemPref>();

        var awardData = m_ActivityRankData.PreAwardDataList[index];

        ItemData itemData = ItemData.GetNewItemData(awardData.sid, null, awardData.num);

        item.SetData(itemData, true);
        item.ShowName(false);
    }
    /// <summary>
    /// Pairs with the AddEvent call in Start, so the global event no longer reaches a destroyed
    /// object.
    /// </summary>
    void OnDestroy()
    {
        Main.Inst.GlobalEvent.RemoveEvent(eName.ActivityScoreUpdate, ActivityScoreUpdate);
    }
}
