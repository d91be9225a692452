/*
 * Shows a summary of map resource output: up to four output slots filled from
 * MapResCheckModel.TotalOutput, an owned-versus-limit count, and a scroll list with one row per
 * slot. OnAwake caches child widgets and wires the close button. Initialization draws the panel
 * once and subscribes RrefreshPanel to a global event, so the panel redraws each time that event
 * fires. OnDestroy removes the same handler. RefreshItem decides, by row index, whether a row
 * shows an owned entry, an empty slot or the next-limit row.
 */
using System.Collections.Generic;
using UnityEngine;
using YoukiaUnity.GUI;
using UnityEngine.UI;
using YoukiaCore;
using System;
public class MapResCheckWindow: GuiTreeController
{
    private List<Transform> ResOutputInfo;
    private Text HaveResNumText;
    private MyScrollList infoList;
    private AorButton Btn_Close;

    public override void OnAwake()
    {
        base.OnAwake();
        ResOutputInfo = new List<Transform>();
        Transform t = transform.Find("OutputInfoGrid");
        // Looks up children named "1" to "4"; RrefreshPanel indexes slots 0 to 3 of this list, so
        // all four must be present.
        for (int i = 1; i <= 4; i++)
        {
            ResOutputInfo.Add(t.Find(i.ToString()));
        }
        HaveResNumText = transform.Find("Title2").GetComponent<Text>();
        infoList = transform.Find("ListPanel").GetComponent<MyScrollList>();
        Btn_Close = transform.Find("closeBtn").GetComponent<AorButton>();
        Btn_Close.onClick.AddListener(()=>
        {
            ShowWindowManager.Instance.CloseUI(Def.eWindowType.MapResCheckWindow);
        });
    }
    protected override void Initialization()
    {
        base.Initialization();
        RrefreshPanel();
        Main.Inst.GlobalEvent.AddEvent(eNameUI.RefreshMapResCheckWindow, RrefreshPanel);
    }

    void RrefreshPanel(params object[] arr)
    {
        List<ItemData> outputs = MapResCheckModel.Inst.TotalOutput();
        for (int i = 0; i < 4; i++)
        {
            Transform t = ResOutputInfo[i];
            // Slots past the output count are hidden; with 2 outputs, slots 0 and 1 show and slots
            // 2 and 3 are hidden.
            t.gameObject.SetActive(i < outputs.Count);
            if (i < outputs.Count)
            {
                t.GetComponent<AorImage>().LoadImage("Ui/Common_New/Common_New_RGB", GameUtils.GetResSpriteNameByType_2((ResType)outputs[i].sid));
                t.Find("Text").GetComponent<Text>().text = "+" + outputs[i].count;
            }
        }
        HaveResNumText.text = Lang.get("Map_ResInfo_Num", MapResCheckModel.Inst.HaveRes2Count,MapResCheckModel.Inst.NowResLimit);
        // One extra row is added unless NextLimitLv is -1; a limit of 5 with a next level gives 6
        // rows, and the sixth row takes the ShowNextlPanel branch.
        int length = MapResCheckModel.Inst.NowResLimit + (MapResCheckModel.Inst.NextLimitLv == -1 ? 0 : 1);
        infoList.StartUpdataDragInfo(length, RefreshItem);
    }

    void RefreshItem(Transform trans, int index)
    {
        MapResCheckItem mapItem = trans.GetComponent<MapResCheckItem>();
        // Indexes below HaveRes2Count are owned entries, those up to NowResLimit are empty slots,
        // and any index beyond that is the extra next-limit row.
        if (index < MapResCheckModel.Inst.HaveRes2Count)
        {
            mapItem.ShowInfoPanel(MapResCheckModel.Inst.HaveRes2List[index]);
        }
        else if (index < MapResCheckModel.Inst.NowResLimit)
        {
            mapItem.ShowNullPanel();
        }
        else
        {
            mapItem.ShowNextlPanel();
        }
    }
    protected override void OnDestroy()
    {
        base.OnDestroy();
        Main.Inst.GlobalEvent.RemoveEvent(eNameUI.RefreshMapResCheckWindow, RrefreshPanel);
    }
}
