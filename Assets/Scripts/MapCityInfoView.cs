/*
 * Shows a popup for one map city with several positions: a tile per position, the selected
 * position's occupier, its NPC defenders and a grid of the armies stationed there. Initialization
 * reads the start arguments and shows the background and button group that match the city type. It
 * then calls RefreshView and starts a timer that keeps the defender line current. Each position
 * has a "needs request" flag. Clicking a position whose flag is set first fetches that position's
 * data through MapNet. Map-point and army-queue events set flags again and re-fetch the selected
 * position. Every refresh ends by restarting the blink on the selected tile.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using YoukiaCore;
using YoukiaUnity.GUI;
using YoukiaUnity.GUI.AorUI.events;
using DG.Tweening;

public class MapCityInfoView : GuiTreeController
{
    /// <summary>
    /// Slot i holds the child named 3+i ("City/3".."City/5"), so a city's Config.type minus 3 picks
    /// its slot; m_btnGroups uses the same layout.
    /// </summary>
    GameObject[] m_objCityBg = new GameObject[3];
    GameObject[] m_btnGroups = new GameObject[3];
    
    AorButton m_btnClose;
    RectTransform m_rectPanel;
    Text m_txtCityTitle_1;
    Text m_txtCityTitle_2;
    Text m_txtCityName;
    Text m_txtOccupy;
    Text m_txtOccupyCountry;
    Text m_txtDefencer;
    Text m_txtArmyState;
    Text m_txtArmyTip;

    GameObject m_objPlayerTemp;
    GameObject m_objGrid;
    /// <summary>
    /// Pooled army rows under m_objGrid. They are created on demand in RefreshView and never
    /// destroyed here; rows past the current defender limit are hidden instead.
    /// </summary>
    List<SpecPlayerItem> m_kPlayerList = new List<SpecPlayerItem>();
    /// <summary>
    /// Position keys of the city. An index into this list also indexes m_imgPosList and
    /// m_bNeedReqData, and is the name ("0", "1", …) of the matching button.
    /// </summary>
    List<string> m_strPosList = new List<string>();
    List<AorImage> m_imgPosList = new List<AorImage>();
    /// <summary>
    /// True when that position's data must be fetched before it can be shown. False once a reply
    /// for it has been merged into m_nCityData.
    /// </summary>
    List<bool> m_bNeedReqData = new List<bool>();
    MapTileTownData m_nCityData;
    List<KeyValuePair<string, string>> m_strArmyInfo;
    /// <summary>
    /// Index of the selected position in m_strPosList. RefreshView, OnTimer, GetArmyInfoList and
    /// UpdateSelectEffect all read it.
    /// </summary>
    int m_nCurIndex;
    MSGQueueItemData m_nMsgData;
    Tween m_kTween_1;
    Tween m_kTween_2;
    Sequence m_kSequence;
    /// <summary>
    /// Town level, read once in Initialization. It sets the defender limit and the NPC fight value
    /// shown for this city.
    /// </summary>
    int m_nLv;
    public override void OnAwake()
    {
        base.OnAwake();
        // When CommonModel reports that adaptation is needed, the four top-level rects are passed
        // to SetFakeCenterPiovot before anything else is looked up.
        if(CommonModel.Inst.IsNeedAdapter)
        {
            CommonModel.Inst.SetFakeCenterPiovot(transform.Find("Background").GetComponent<RectTransform>());
            CommonModel.Inst.SetFakeCenterPiovot(transform.Find("closeBtn").GetComponent<RectTransform>());
            CommonModel.Inst.SetFakeCenterPiovot(transform.Find("Info").GetComponent<RectTransform>());
            CommonModel.Inst.SetFakeCenterPiovot(transform.Find("Tip").GetComponent<RectTransform>());
        }
        m_btnClose = transform.Find("closeBtn").GetComponent<AorButton>();
        m_btnClose.onClick.AddListener(Close);

        // Backgrounds and button groups both live under Info/Panel. This panel's RectTransform is
        // later resized to fit the army grid.
        GameObject obj = transform.Find("Info/Panel").gameObject;
        m_objCityBg[0] = GameUtils.GetChild(obj, "City/3");
        m_objCityBg[1] = GameUtils.GetChild(obj, "City/4");
        m_objCityBg[2] = GameUtils.GetChild(obj, "City/5");
        m_btnGroups[0] = GameUtils.GetChild(obj, "Btn/3");
        m_btnGroups[1] = GameUtils.GetChild(obj, "Btn/4");
        m_btnGroups[2] = GameUtils.GetChild(obj, "Btn/5");
        m_txtCityTitle_1 = GameUtils.GetChild<Text>(gameObject, "Background/Txt_Title_1");
        m_txtCityTitle_2 = GameUtils.GetChild<Text>(gameObject, "Background/Txt_Title_2");

        m_rectPanel = obj.GetComponent<RectTransform>();
        m_txtCityName = GameUtils.GetChild<Text>(obj, "Name/Text");
        m_txtOccupy = GameUtils.GetChild<Text>(obj, "Occupy/Name");
        m_txtOccupyCountry = GameUtils.GetChild<Text>(m_txtOccupy.gameObject, "Country");
        m_txtDefencer = GameUtils.GetChild<Text>(obj, "Defencer/Name");
        m_txtArmyState = GameUtils.GetChild<Text>(obj, "Army/Name");
        m_txtArmyTip = GameUtils.GetChild<Text>(obj, "Army/Tip");

        m_objGrid = GameUtils.GetChild(obj, "Army/Grid");
        // The "Item" child is the template that RefreshView clones into the grid for each army
        // row.
        m_objPlayerTemp = GameUtils.GetChild(m_objGrid, "Item");
        m_txtArmyTip.text = Lang.get("MapCityInfoWindowController_4");

    }

    protected override void Initialization()
    {
        base.Initialization();

        // Start args: [0] is the city's MapTileTownData and [1] is the position string that opened
        // the window.
        object[] kObjs = ShowWindowManager.Instance.GetStartArgs(Def.eWindowType.MapCityInfoView);
        m_nCityData = kObjs[0] as MapTileTownData;
        m_nLv = MapTownModel.Inst.GetTownLv(m_nCityData.Config.id);
        m_strPosList = MapTileTownData.GetCityAllPos(m_nCityData.Config);
        // One flag per position, all set, because only the opening position's data arrived with
        // the start args.
        for (int i = 0; i < m_strPosList.Count; i++)
        {
            m_bNeedReqData.Add(true);
        }

        string pos = (string)kObjs[1];
        // The opening position is already loaded, so it becomes the selection and its flag is
        // cleared.
        m_nCurIndex = m_strPosList.IndexOf(pos);
        m_bNeedReqData[m_nCurIndex] = false;

        // For example, type 4 gives index 1, so City/4 and Btn/4 are shown and the other two
        // groups are hidden.
        int index = m_nCityData.Config.type - 3;
        for (int i = 0; i < m_objCityBg.Length; i++)
        {
            if (i == index)
            {
                m_objCityBg[i].SetActive(true);
                m_btnGroups[i].SetActive(true);

                // Buttons are named "0".."count-1", and OnBtnItemClick parses that name back into
                // a position index. Tile images are added in the same order, so image j matches
                // button j. RefreshView indexes m_imgPosList for every position, so the group
                // needs at least as many children as the city has positions.
                int count = m_btnGroups[i].transform.childCount;
                for (int j = 0; j < count; j++)
                {
                    AorUIEventListener btn = GameUtils.GetChild<AorUIEventListener>(m_btnGroups[i], j.ToString());
                    btn.onEventClick.AddListener(OnBtnItemClick);

                    m_imgPosList.Add(GameUtils.GetChild<AorImage>(m_objCityBg[i], j.ToString()));
                }

                AorImage img = m_objCityBg[i].GetComponent<AorImage>();

                // The atlas depends on the current season's resource path and the granary flag.
                // The sprite inside it depends on the city's mapShowType.
                string path = SeasonModel.Instance.GetCurSeasonConfig().mapResPath;
                string dataName = TileMapData.GetDataSpriteName(m_nCityData.Config.mapShowType);
                if (m_nCityData.Config.IsGranary)
                {
                    img.LoadImage(path + "tilesAtlas5_RGB", dataName, null, path + "tilesAtlas5_Mat");
                }
                else
                {
                    img.LoadImage(path + "tilesAtlas3_RGB", dataName, null, path + "tilesAtlas3_Mat");
                }

                // Each city type has its own background size. Type 3 also splits on the granary
                // flag.
                if (m_nCityData.Config.type == 3)
                {
                    if (m_nCityData.Config.IsGranary)
                        img.GetComponent<RectTransform>().sizeDelta = new Vector2(584, 299);
                    else
                        img.GetComponent<RectTransform>().sizeDelta = new Vector2(695, 340);
                }
                else if (m_nCityData.Config.type == 4)
                {
                    img.GetComponent<RectTransform>().sizeDelta = new Vector2(600, 300);
                }
                else if (m_nCityData.Config.type == 5)
                {
                    img.GetComponent<RectTransform>().sizeDelta = new Vector2(720, 360);
                }

            }
            else
            {
                m_objCityBg[i].SetActive(false);
                m_btnGroups[i].SetActive(false);
            }
        }

        m_txtCityTitle_1.text = m_nCityData.Config.name;
        m_txtCityTitle_2.text = Lang.get("Common_Level_2", MapTownModel.Inst.GetTownLv(m_nCityData.Config.id));
        RefreshView();

        // The defender line is filled at once instead of after the first tick. RemoveTimer before
        // AddTimer keeps a repeated Initialization from registering OnTimer twice.
        OnTimer();
        TimerManager.RemoveTimer(OnTimer);
        TimerManager.AddTimer(1, OnTimer);

        // Both handlers and the timer are removed in OnDestroy.
        Main.Inst.GlobalEvent.AddEvent(eNameUI.UpdateMapPoint, OnReceiveMapPointUpdate);
        Main.Inst.GlobalEvent.AddEvent(MSGQueueState.QueueChange, OnReceiveQueueChange);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        // Without these removals the timer and global events would keep calling into this
        // destroyed view.
        TimerManager.RemoveTimer(OnTimer);
        Main.Inst.GlobalEvent.RemoveEvent(eNameUI.UpdateMapPoint, OnReceiveMapPointUpdate);
        Main.Inst.GlobalEvent.RemoveEvent(MSGQueueState.QueueChange, OnReceiveQueueChange);
    }

    void Close()
    {
        ShowWindowManager.Instance.CloseUI(Def.eWindowType.MapCityInfoView);
    }

    /// <summary>
    /// Reacts only when the updated tiles include this city's position. All flags are set, because
    /// any position may have changed, and only the selected position is re-fetched. The return
    /// stops after the first match so one request is sent.
    /// </summary>
    void OnReceiveMapPointUpdate(params object[] args)
    {
        List<MapTileData> tempDatas = args[0] as List<MapTileData>;
        if (tempDatas != null && tempDatas.Count > 0)
        {
            for (int i = 0; i < tempDatas.Count; i++)
            {
                if (tempDatas[i].GetPosInt == m_nCityData.GetPosInt)
                {
                    for (int j = 0; j < m_bNeedReqData.Count; j++)
                    {
                        m_bNeedReqData[j] = true;
                    }
                    // The callback reads m_nCurIndex when the reply arrives, then replaces
                    // m_nCityData, clears that position's flag and refreshes.
                    GameNetBase.getNet<MapNet>().GetMapCityInfo(m_nCityData.Config.id, m_strPosList[m_nCurIndex], obj =>
                    {
                        m_nCityData = MapNet.HandleMapCityInfo(m_nCityData.Config, m_strPosList[m_nCurIndex], obj as ErlArray);
                        m_bNeedReqData[m_nCurIndex] = false;
                        RefreshView();
                    });
                    return;
                }
            }
        }
    }

    /// <summary>
    /// Handles formation and other-army-state messages, where args[2] is a MapArmyData. A returning
    /// march affects its start position and an outbound march its end position; other states leave
    /// tempPos empty and are ignored.
    /// </summary>
    void OnReceiveQueueChange(params object[] args)
    {
        if (args[0].Equals(MSGQueueType.Formation) || args[0].Equals(MSGQueueType.OtherArmyState))
        {
            MapArmyData armyInfo = args[2] as MapArmyData;
            string tempPos = "";
            if (armyInfo.State == FormationState.March_GoBack)
            {
                tempPos = armyInfo.startPosInt.ToString();
            }
            else if (armyInfo.State == FormationState.March)
            {
                tempPos = armyInfo.endPosInt.ToString();
            }
            if(!string.IsNullOrEmpty(tempPos) && m_strPosList.Contains(tempPos))
            {
                int index = m_strPosList.IndexOf(tempPos);
                // A change at the selected position is fetched and shown at once. A change
                // elsewhere only sets the flag, so the next click on that position fetches it.
                if (m_nCurIndex == index)
                {
                    m_bNeedReqData[index] = true;
                    GameNetBase.getNet<MapNet>().GetMapCityInfo(m_nCityData.Config.id, tempPos, obj =>
                    {
                        m_nCityData = MapNet.HandleMapCityInfo(m_nCityData.Config, tempPos, obj as ErlArray);
                        m_bNeedReqData[index] = false;
                        RefreshView();
                    });
                }
                else
                {
                    m_bNeedReqData[index] = true;
                }
            }
        }
    }

    /// <summary>
    /// Repaints every position tile, fills the text fields and the army grid for the selected
    /// position only, then restarts the selection blink.
    /// </summary>
    void RefreshView()
    {
        m_nMsgData = MSGQuequeManager.Inst.GetMSGQueue(m_nCityData.GetPosInt, MSGQueueType.MapCityState);

        // The army rows are built for the selected position only.
        m_strArmyInfo = GetArmyInfoList();

        for (int i = 0; i < m_strPosList.Count; i++)
        {
            OtherPlayerInfoData pInfo = null;
            // A position with its own occupier in CityPiontInfo gets the Blue sprite when that
            // occupier's armyGroupUid equals the player's sociaty uid, and Red otherwise. The + ""
            // turns the uid into a string for that comparison.
            if (m_nCityData.CityPiontInfo != null && m_nCityData.CityPiontInfo.ContainsKey(m_strPosList[i]))
            {
                pInfo = m_nCityData.CityPiontInfo[m_strPosList[i]];
            }
            if (pInfo != null)
            {
                if (pInfo.armyGroupUid + "" == SociatySystemModel.Inst.GetMySociatyUid())
                {
                    m_imgPosList[i].LoadImage("Ui/MapView/MapView_RGB", "MapView_TileBg_Blue", null, "Ui/MapView/MapViewMat");
                }
                else
                {
                    m_imgPosList[i].LoadImage("Ui/MapView/MapView_RGB", "MapView_TileBg_Red", null, "Ui/MapView/MapViewMat");
                }
            }
            else
            {
                // With no per-position occupier, the city-wide armyGroupUid decides. Blue and Red
                // apply only when the player has a sociaty. Green applies when the uid is empty or
                // "0". If none of these match, the tile keeps the sprite it already had.
                if (SociatySystemModel.Inst.HasSociaty() && m_nCityData.armyGroupUid + "" == SociatySystemModel.Inst.GetMySociatyUid())
                {
                    m_imgPosList[i].LoadImage("Ui/MapView/MapView_RGB", "MapView_TileBg_Blue", null, "Ui/MapView/MapViewMat");
                }
                else if (SociatySystemModel.Inst.HasSociaty() && m_nCityData.armyGroupUid + "" != SociatySystemModel.Inst.GetMySociatyUid())
                {
                    m_imgPosList[i].LoadImage("Ui/MapView/MapView_RGB", "MapView_TileBg_Red", null, "Ui/MapView/MapViewMat");
                }
                else if (string.IsNullOrEmpty(m_nCityData.armyGroupUid) || m_nCityData.armyGroupUid == "0")
                {
                    m_imgPosList[i].LoadImage("Ui/MapView/MapView_RGB", "MapView_TileBg_Green", null, "Ui/MapView/MapViewMat");
                }
            }

            // Only the selected position fills the name, occupier, defender and army fields.
            if (i == m_nCurIndex)
            {
                string pos = m_strPosList[m_nCurIndex];
                m_txtCityName.text = MapUtils.GetTownDiamondPosName(m_nCityData.Config.id, pos);
                if (pInfo != null)
                {
                    // A per-position occupier with Country 0 shows the MapInfoTitle text with
                    // PlayerCountry.QunXiong. Any other occupier shows its group name, plain for
                    // the player's own sociaty and inside the color tag for others.
                    if (pInfo.Country == 0)
                    {
                        m_txtOccupy.text = string.Format("<color=#fa4e4e>{0}</color>", Lang.get("MapInfoTitle"));
                        m_txtOccupyCountry.text = string.Format("[{0}]", GameUtils.GetCountryName(PlayerCountry.QunXiong));
                        m_txtOccupyCountry.color = GameUtils.GetCountryNameColor(PlayerCountry.QunXiong);

                    }
                    else
                    {
                        if (pInfo.armyGroupUid + "" == SociatySystemModel.Inst.GetMySociatyUid())
                        {
                            m_txtOccupy.text = pInfo.armyGroupName;
                        }
                        else
                        {
                            m_txtOccupy.text = string.Format("<color=#fa4e4e>{0}</color>", pInfo.armyGroupName);
                        }

                        m_txtOccupyCountry.text = string.Format("[{0}]", GameUtils.GetCountryName(pInfo.Country));
                        m_txtOccupyCountry.color = GameUtils.GetCountryNameColor(pInfo.Country);
                    }
                }
                else
                {
                    // Without a per-position occupier, three cases are tried in order: a granary
                    // with Country 0, then a city-wide occupier group, then the city's own name
                    // through BattleReport_Name_2.
                    if (m_nCityData.GetMiniMapData().IsGranary() && m_nCityData.Country == 0)
                    {
                        m_txtOccupy.text = string.Format("<color=#fa4e4e>{0}</color>", Lang.get("MapInfoTitle"));
                        m_txtOccupyCountry.text = string.Format("[{0}]", GameUtils.GetCountryName(PlayerCountry.QunXiong));
                        m_txtOccupyCountry.color = GameUtils.GetCountryNameColor(PlayerCountry.QunXiong);
                    }
                    else if (!string.IsNullOrEmpty(m_nCityData.armyGroupUid) && m_nCityData.armyGroupUid != "0")
                    {
                        m_txtOccupy.text = string.Format("<color=#fa4e4e>{0}</color>", m_nCityData.armGroupName);
                        m_txtOccupyCountry.text = string.Format("[{0}]", GameUtils.GetCountryName(m_nCityData.Country));
                        m_txtOccupyCountry.color = GameUtils.GetCountryNameColor(m_nCityData.Country);
                    }
                    else
                    {
                        m_txtOccupy.text = Lang.get("BattleReport_Name_2", m_nCityData.Config.name);
                        m_txtOccupyCountry.text = string.Format("[{0}]", GameUtils.GetCountryName(PlayerCountry.QunXiong));
                        m_txtOccupyCountry.color = GameUtils.GetCountryNameColor(PlayerCountry.QunXiong);
                    }
                }

                // The defender limit comes from city type and level. The army line shows how many
                // armies are listed against that limit.
                int maxDefencer = MapTownModel.Inst.GetMaxDefencerNumByTownLvAndType(m_nCityData.Config.type, m_nLv);
                m_txtArmyState.text = string.Format("{0}/{1}", m_strArmyInfo.Count, maxDefencer);
                // A non-negative maximum shows the NPC count with its fight value. Otherwise a
                // fighting city shows the raw left time, and OnTimer rewrites that line on its
                // next tick.
                if (m_nCityData.GetDefencerMaxNum(pos) >= 0)
                {
                    m_txtDefencer.text = string.Format("{0}/{1} {2} {3}", m_nCityData.GetNpcDefencerNum(pos), m_nCityData.GetDefencerMaxNum(pos), Lang.get("MapCityInfoWindowController_2"), 
                        MapTownModel.Inst.GetNpcFightValueByTownLvAndType(m_nCityData.Config.type, m_nLv));
                }
                else
                {
                    if (m_nCityData.State == MapCityState.Fighting)
                    {
                        m_txtDefencer.text = string.Format("{0}/{1} {2}{3}{4}", m_nCityData.GetNpcDefencerNum(pos), m_nCityData.GetDefencerMaxNum(pos),
                            Lang.get("MapCityInfoWindowController_3"), " ", MSGQuequeManager.Inst.GetMsgQueueDataLeftTime(MSGQueueType.MapCityState, m_nCityData.GetPosInt));
                    }
                    else
                    {
                        m_txtDefencer.text = string.Format("{0}/{1}", m_nCityData.GetNpcDefencerNum(pos), m_nCityData.GetDefencerMaxNum(pos));
                    }
                }

                m_txtArmyTip.gameObject.SetActive(false);
                // The panel grows by 40 for each half of maxDefencer, rounded up by integer
                // division. For example, maxDefencer 5 gives 412 + 40 * 3 = 532, and maxDefencer 4
                // gives 412 + 40 * 2 = 492.
                m_rectPanel.sizeDelta = new Vector2(m_rectPanel.sizeDelta.x, 412 + 40 * ((maxDefencer + 1) / 2));

                // Slots 0..maxDefencer-1 are made visible. The first m_strArmyInfo.Count slots
                // show armies and the rest are blank. Armies beyond maxDefencer are not shown, and
                // pooled rows past the limit are hidden below.
                for (int j = 0; j < maxDefencer; j++)
                {
                    if (m_kPlayerList.Count <= j)
                    {
                        GameObject item = GameUtils.addChild(m_objPlayerTemp, m_objGrid.transform);
                        SpecPlayerItem armyItem = new SpecPlayerItem(item);
                        m_kPlayerList.Add(armyItem);
                    }

                    if (j < m_strArmyInfo.Count)
                    {
                        m_kPlayerList[j].UpdateData(m_strArmyInfo[j].Key, m_strArmyInfo[j].Value);
                    }
                    else
                    {
                        m_kPlayerList[j].SetEmpty();
                    }          
                }
                for (int j = maxDefencer; j < m_kPlayerList.Count; j++)
                {
                    m_kPlayerList[j].Hide();
                }

            }

        }
        // Runs after every refresh because the selected index may have changed.
        UpdateSelectEffect();

    }

    /// <summary>
    /// Makes the selected tile blink. Old tweens are killed so that only one blink runs, and every
    /// tile is reset to full alpha so a tile left mid-fade does not stay dim.
    /// </summary>
    void UpdateSelectEffect()
    {
        if (m_kTween_1 != null)
            m_kTween_1.Kill();

        if (m_kTween_2 != null)
            m_kTween_2.Kill();

        if (m_kSequence != null)
            m_kSequence.Kill();

        for (int i = 0; i < m_imgPosList.Count; i++)
        {
            m_imgPosList[i].Alpha = 1;
        }

        // Fades to 0.1 over 0.5, then back to 1 over 0.5. OnComplete restarts the sequence, so the
        // cycle repeats until the next call kills it.
        m_kTween_1 = m_imgPosList[m_nCurIndex].DOFade(0.1f, 0.5f);
        m_kTween_2 = m_imgPosList[m_nCurIndex].DOFade(1, 0.5f);
        m_kSequence = DOTween.Sequence();
        m_kSequence.Append(m_kTween_1).Append(m_kTween_2).OnComplete(() =>
        {            
            m_kSequence.Restart();
        });
    }

    /// <summary>
    /// Called on each timer tick. While NPC defenders remain, it shows their count and fight value.
    /// Otherwise a fighting city shows its remaining time formatted by GetTimeDesc. In any other
    /// state the line keeps what RefreshView wrote.
    /// </summary>
    void OnTimer()
    {
        string pos = m_strPosList[m_nCurIndex];
        if (m_nCityData.GetNpcDefencerNum(pos) > 0)
        {
            m_txtDefencer.text = string.Format("{0}/{1} {2} {3}", m_nCityData.GetNpcDefencerNum(pos), m_nCityData.GetDefencerMaxNum(pos), 
                Lang.get("MapCityInfoWindowController_2"), MapTownModel.Inst.GetNpcFightValueByTownLvAndType(m_nCityData.Config.type, m_nLv));
        }

        else
        {
            if (m_nCityData.State == MapCityState.Fighting)
            {
                m_txtDefencer.text = string.Format("{0}/{1} {2}{3}{4}", m_nCityData.GetNpcDefencerNum(pos), m_nCityData.GetDefencerMaxNum(pos),
                    Lang.get("MapCityInfoWindowController_3"), " ", GameUtils.GetTimeDesc(MSGQuequeManager.Inst.GetMsgQueueDataLeftTime(MSGQueueType.MapCityState, m_nCityData.GetPosInt), 3));
            }
        }
    } 

    /// <summary>
    /// The button's name is its position index. Cached positions switch at once. Uncached ones keep
    /// the old selection until the reply arrives, and only then switch index, clear the flag and
    /// refresh.
    /// </summary>
    void OnBtnItemClick(GameObject obj, PointerEventData data)
    {
        int index = int.Parse(obj.name);
        if (!m_bNeedReqData[index])
        {
            m_nCurIndex = index;
            RefreshView();
        }
        else
        {
            string pos = m_strPosList[index];
            GameNetBase.getNet<MapNet>().GetMapCityInfo(m_nCityData.Config.id, pos, arr =>
            {
                m_nCityData = MapNet.HandleMapCityInfo(m_nCityData.Config, pos, arr as ErlArray);
                m_nCurIndex = index;
                m_bNeedReqData[index] = false;
                RefreshView();
            });
        }
    }

    /// <summary>
    /// Collects the armies at the selected position only. It skips null entries and entries without
    /// a userUid, and returns an empty list when there is no fightArmyInfo. Labels count only the
    /// kept entries, so the third kept army of one named X reads "3.X", paired with its fightValue.
    /// </summary>
    List<KeyValuePair<string, string>> GetArmyInfoList()
    {
        List<KeyValuePair<string, string>> armyArray = new List<KeyValuePair<string, string>>();

        Dictionary<string, List<MapArmyData>> fightArmyInfo = m_nCityData.fightArmyInfo;
        if (m_nCityData.fightArmyInfo == null)
        {
            return armyArray;
        }
        List<string> allKeys = new List<string>(fightArmyInfo.Keys);
        for (int i = 0; i < allKeys.Count; i++)
        {
            string key = allKeys[i];
            if (key != m_strPosList[m_nCurIndex])
            {
                continue;
            }
            List<MapArmyData> kDatas = m_nCityData.fightArmyInfo[key];
            if (kDatas != null)
            {
                for (int j = 0; j < kDatas.Count; j++)
                {
                    MapArmyData data = kDatas[j];
                    if (data == null || string.IsNullOrEmpty(data.userUid))
                        continue;

                    KeyValuePair<string, string> item = new KeyValuePair<string, string>(
                        string.Format("{0}.{1}", (armyArray.Count + 1), data.userName), data.fightValue);
                    armyArray.Add(item);
                }
            }
        }
        return armyArray;
    }


    /// <summary>
    /// One row in the army grid. SetEmpty keeps the row visible but blank to mark a free slot,
    /// while Hide removes the row from view.
    /// </summary>
    class SpecPlayerItem
    {
        GameObject m_objItem;
        Text m_txtName, m_txtFightValue;

        public SpecPlayerItem(GameObject obj)
        {
            m_objItem = obj;
            m_txtName = GameUtils.GetChild<Text>(m_objItem, "Name");
            m_txtFightValue = GameUtils.GetChild<Text>(m_objItem, "FightValue");
        }

        public void UpdateData(string name, string fightValue)
        {
            m_txtName.text = name;
            // The fight value is shown after a localized label.
            m_txtFightValue.text = string.Format("{0}{1}", Lang.get("RankArmyGroupReferType_TotalFightCapacity"), fightValue);
            m_objItem.SetActive(true);
        }

        public void SetEmpty()
        {
            m_objItem.SetActive(true);
            m_txtName.text = "";
            m_txtFightValue.text = "";
        }

        public void Hide()
        {
            m_objItem.SetActive(false);
        }
    }
}
