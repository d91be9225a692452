/*
 * Renders one reward tier: a rank label built from Num0 and Num1, and a nested scroll list of the
 * tier's awards. InitView stores the tier so that RefreshItem, the nested list's row callback, can
 * turn each AwardData sid and num into ItemData and show it with its name.
 */
using UnityEngine;
using System;
using UnityEngine.UI;
using YoukiaCore;

 
public class PreviewAwardItem : MonoBehaviour
{
    AorImage m_rankImg;
    Text m_rankText;
    MyScrollList m_MyScrollList;
    ActivityRankData m_currentData;

    Transform m_Transform;
    void Awake()
    {
        m_Transform = transform;
        m_rankImg = m_Transform.Find("rank").GetComponent<AorImage>();
        m_rankText = m_Transform.Find("Txt_Rank").GetComponent<Text>();
        m_MyScrollList = m_Transform.Find("ScrollList").GetComponent<MyScrollList>();
    }
    public void InitView(ActivityRankData data)
    {
        m_currentData = data;
        m_rankImg.gameObject.SetActive(data.Num0.Equals(data.Num1));
        m_rankText.gameObject.SetActive(!data.Num0.Equals(data.Num1));


        // A single rank (Num0 equal to Num1) below 4 uses a sprite, e.g. Num0 = 2 loads
        // RankOrder_2 and blanks the text. Single ranks of 4 or more show the number. A span shows
        // Num0~Num1, e.g. 4~10, or Num0 plus a localized suffix when Num1 is 999999.
        if (data.Num0.Equals(data.Num1))
        {
            if (data.Num0 < 4)
            {
                m_rankImg.gameObject.SetActive(true);
                m_rankImg.LoadImage("Ui/TagIcon/TagIcon2_RGB", "RankOrder_"+data.Num0, null, "Ui/TagIcon/TagIcon4");
                m_rankText.text = "";
            }
            else
            {
                m_rankImg.gameObject.SetActive(false);
                m_rankText.text = string.Format("{0}", data.Num0);
            }
        }
        else
        {
            m_rankImg.gameObject.SetActive(false);
            if (data.Num1.Equals(999999))
            {
                m_rankText.text = data.Num0 + Lang.get("PreviewAwardItem_1");
            }
            else {
                m_rankText.text = data.Num0 + "~" + data.Num1;
            }
        }
        m_MyScrollList.StartUpdataDragInfo(m_currentData.PreAwardDataList.Count, RefreshItem, "TSUprefabs/Common/Items/BagItem");
    }


    void RefreshItem(Transform Trns, int index)
    {
        ItemPref itemPref = Trns.GetComponent<ItemPref>();
        AwardData data = m_currentData.PreAwardDataList[index];
        ItemData itemData = ItemData.GetNewItemData(data.sid, null, data.num);
        itemPref.SetData(itemData, true);
        itemPref.ShowName(true);
    }
}
