/*
 * One score-target row in the first tab of the personal rank activity. It shows the current score
 * against the target Num1, green when reached and red otherwise, and shows a reached badge. A
 * nested list holds the target's preview awards. From Start until OnDestroy it listens for
 * ActivityScoreUpdate events to redraw the score text.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using YoukiaCore;
using Random = UnityEngine.Random;

public class PersonScoreActivityItem : MonoBehaviour
{
    private AorImage m_State;
    private Text m_scoreText;
    private MyScrollList m_MyScrollList;
    private ScrollRect m_ScrollRect;
    private ActivityDataPersonRank m_ActivityDataPersonRank;
    private ActivityRankData m_ActivityRankData;
    private Transform m_Transform;
    private string _atlas = "Ui/Activity/Activity2_RGB";
    /// <summary>
    /// Red, used for a score below the target.
    /// </summary>
    private Color _color1 = new Color(252f / 255f, 80f / 255f, 78f / 255f);
    /// <summary>
    /// Green, used for a score at or above the target.
    /// </summary>
    private Color _color2 = new Color(128f / 255f, 176f / 255f, 92f / 255f);

    private void Awake()
    {
        m_Transform = transform;
        m_State = m_Transform.Find("State").GetComponent<AorImage>();
        m_scoreText = m_Transform.Find("tittleBack/Text").GetComponent<Text>();
        m_MyScrollList = m_Transform.Find("ScrollList").GetComponent<MyScrollList>();
        m_ScrollRect = m_Transform.Find("ScrollList").GetComponent<ScrollRect>();
        // Turning off the ScrollRect stops the nested award list from being dragged inside the
        // outer scroll list.
        m_ScrollRect.enabled = false;
    }

    private void Start()
    {
        Main.Inst.GlobalEvent.AddEvent(eName.ActivityScoreUpdate, ActivityScoreUpdate);
    }

    private void ActivityScoreUpdate(params object[] args)
    {
        // The event carries the new score as an int in args[0]. InitView must have run first,
        // since m_ActivityRankData is read.
        int num = (int)args[0];
        m_scoreText.text = Lang.get("PersonScoreActivityItem_1") + " " + ColorTools.HandlerTextAddColor((num >= m_ActivityRankData.Num1) ? _color2 : _color1, num.ToString()) + "/" + m_ActivityRankData.Num1;
        // The badge is set from the stored CurrentScore, while the text above uses the score from
        // the event.
        m_State.gameObject.SetActive(m_ActivityDataPersonRank.CurrentScore >= m_ActivityRankData.Num1);
    }

    //刷新
    public void InitView(ActivityDataPersonRank data, ActivityRankData data1)
    {
        m_ActivityDataPersonRank = data;
        m_ActivityRankData = data1;
        // Example: with CurrentScore 80 and Num1 100 the text ends in a red 80 followed by /100
        // and the badge is hidden; at 120 the number is green and the badge shows.
        m_scoreText.text = Lang.get("PersonScoreActivityItem_1") + " " + ColorTools.HandlerTextAddColor((m_ActivityDataPersonRank.CurrentScore >= m_ActivityRankData.Num1) ? _color2 : _color1, m_ActivityDataPersonRank.CurrentScore.ToString()) + "/" + m_ActivityRankData.Num1;
        m_State.gameObject.SetActive(m_ActivityDataPersonRank.CurrentScore >= m_ActivityRankData.Num1);
        m_MyScrollList.StartUpdataDragInfo(m_ActivityRankData.PreAwardDataList.Count, RefreshItem, "TSUprefabs/Common/Items/BagItem", 0, null);
    }

    private void RefreshItem(Transform Trns, int index)
    {
        // Award rows are drawn at 80% size inside the target row.
        Trns.localScale = Vector3.one * 0.8f;
        ItemPref component = Trns.GetComponent<ItemPref>();
        AwardData data = m_ActivityRankData.PreAwardDataList[index];
        // Each award's sid and num become an ItemData for the shared bag item prefab, which is
        // shown with its name hidden.
        ItemData itemData = ItemData.GetNewItemData(data.sid, null, data.num);
        component.SetData(itemData, true, false);
        component.ShowName(false, false, null);
    }

    private void OnDestroy()
    {
        Main.Inst.GlobalEvent.RemoveEvent(eName.ActivityScoreUpdate, ActivityScoreUpdate);
    }
}
