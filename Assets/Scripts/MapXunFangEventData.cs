/*
 * Holds one explore event record and builds its display text. desc chains a time prefix, the
 * config content and the win or lose text. It fills that string from eventInfo, then adds lines
 * for experience, costs and awards only when each is present.
 */
using System.Collections.Generic;
using System.Linq;
using FrameWork;
using YoukiaUnity;
using UnityEngine;
using DG.Tweening;
using YoukiaCore;
using YoukiaLib;
using YoukiaBridge;
using UnityEngine.UI;
using Google.ProtocolBuffers;
using Data_pb;
using YoukiaUnity.GUI.AorUI.Core;
using FrameWork.Logic;

public class MapXunFangEventData
{
    public int happenTime;
    public List<AwardData> costList;
    public List<AwardData> awardList;

    public int formationRoleExp;

    public ExploreEventConfig config;
    public List<string> eventInfo;
    public bool isWin;  //是战斗胜利还是战斗失败,可选资源或战斗都是true

    public string desc
    {
        get
        {
            string str = GameUtils.GetTimeFormatForChinese(happenTime, 2, 2) + config.content;
            str += isWin ? config.descWin : config.descLose;

            // The whole string, time prefix included, is the format template. Placeholders such as
            // {0} take eventInfo items in order, and an index past eventInfo.Count throws
            // FormatException.
            if (eventInfo.Count > 0)
                str = string.Format(str, eventInfo.ToArray());

            if(formationRoleExp > 0)
                str += "\n" + Lang.get("Map_Explore_Event_GetExp", formationRoleExp);

            if (costList != null && costList.Count > 0)
                str += "\n" + Lang.get("Map_Explore_Event_Cost") + GameUtils.ItemListToNameAndNumStr(GetAwardManager.Instance.AwardListToItemList(costList));

            if (awardList != null && awardList.Count > 0)
                str += "\n" + Lang.get("Map_Explore_Event_Get") + GameUtils.ItemListToNameAndNumStr(GetAwardManager.Instance.AwardListToItemList(awardList));

            return str;
        }
    }
}
