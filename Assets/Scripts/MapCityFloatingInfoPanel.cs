/*
 * Shows a floating info panel for one map city. SetPanel takes a MapTileTownData and stores it as
 * the shown city. It then fills the name, level, a multi-line description, the wall-HP slider, two
 * tech slots, the Explore and Collect hint buttons, a countdown text, the first-occupation block
 * and the give-up button. Global QueueChange and wall-HP events call back into SetPanel or
 * RefreshTownOperationBtn only when they concern the shown city, and a one-second timer keeps the
 * countdown current. OnAwake must run before SetPanel because it resolves every child reference,
 * and OnDestroy unregisters the events and the timer.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MapCityFloatingInfoPanel : YoukiaUnity.App.MonoSwitch {
    private AorImage cityTagIcon;
    private Text cityName;
    private Text cityLv;
    private Text cityInfo1;
    private Slider wallSilder;
    private Text wallText;
    private GridLayoutGroup grid;
    /// <summary>
    /// Holds the countdown text and the button row. Setting repositionNow and reading GetSumHeight
    /// a frame later is how the panel height is recomputed.
    /// </summary>
    private RichGrid richGrid;
    private Text m_txtTime;
    private AorButton OccupyFirst;
    private AorButton Explore;
    private AorButton Collect;
    /// <summary>
    /// Two slots, TownTechItem1 and TownTechItem2, which SetPanel fills from the first two tech ids
    /// in the city config.
    /// </summary>
    private List<ItemPref> TownTechItems;
    private GameObject m_objFirstOccupy;
    private Text m_txtFirstOccupy_UnionName;
    private Text m_txtFirstOccupy_Country;
    /// <summary>
    /// Runs parallel to m_txtFirstOccupy_Values, so index n of both lists forms one row.
    /// UpdateFirstOccupy fills rows from the top and blanks the rest.
    /// </summary>
    private List<Text> m_txtFirstOccupy_Infos;
    private List<Text> m_txtFirstOccupy_Values;
    private AorButton occupyhelp;
    /// <summary>
    /// The city currently shown, which is null while the panel is hidden. Click lambdas and event
    /// handlers read it when they run, so they act on the latest city passed to SetPanel.
    /// </summary>
    private MapTileTownData showcitydata;
    private AorButton townOperationBtn;

    /// <summary>
    /// Resolves child widgets by fixed hierarchy paths. If a child is renamed in the prefab, Find
    /// returns null and the GetComponent call after it throws. The button handlers registered here
    /// read showcitydata at click time, not now.
    /// </summary>
    public override void OnAwake() {
        base.OnAwake();
        cityTagIcon = transform.Find("cityTagIcon").GetComponent<AorImage>();
        cityName = transform.Find("Name").GetComponent<Text>();
        cityLv = cityName.transform.Find("LV").GetComponent<Text>();
        cityInfo1 = transform.Find("Info1").GetComponent<Text>();
        wallSilder = cityInfo1.transform.Find("Slider").GetComponent<Slider>();
        wallText = wallSilder.transform.Find("Num").GetComponent<Text>();
        OccupyFirst = cityInfo1.transform.Find("Grid/BtnS/OccupyFirst").GetComponent<AorButton>();
        OccupyFirst.transform.Find("Text").GetComponent<Text>().text = Lang.@get("MapCity_Welfare1");
        OccupyFirst.onClick.AddListener(() => {
            // The window receives false plus the shown city's level as its arguments.
            ShowWindowManager.Instance.OpenUI(Def.eWindowType.FirstOccupyAwardInfoWindow, new object[]{false, showcitydata.GetMiniMapData().Lv});
        });
        townOperationBtn = transform.Find("GiveUp").GetComponent<AorButton>();
        richGrid = cityInfo1.transform.Find("Grid").GetComponent<RichGrid>();
        m_txtTime = cityInfo1.transform.Find("Grid/Time").GetComponent<Text>();
        grid = cityInfo1.transform.Find("Grid/BtnS").GetComponent<GridLayoutGroup>();
        Explore = cityInfo1.transform.Find("Grid/BtnS/Explore").GetComponent<AorButton>();
        Explore.transform.Find("Text").GetComponent<Text>().text = Lang.@get("MapCity_Welfare3");
        Collect = cityInfo1.transform.Find("Grid/BtnS/Collect").GetComponent<AorButton>();
        Collect.transform.Find("Text").GetComponent<Text>().text = Lang.@get("MapCity_Welfare4");
        TownTechItems = new List<ItemPref>();
        for (int i = 0; i < 2; i++) {
            TownTechItems.Add(cityInfo1.transform.Find("Grid/BtnS/TownTechItem" + (i + 1)).GetComponent<ItemPref>());
        }
        m_objFirstOccupy = GameUtils.GetChild(gameObject, "FirstOccupy", true);
        m_txtFirstOccupy_UnionName = GameUtils.GetChild<Text>(m_objFirstOccupy, "Txt_Union", true);
        m_txtFirstOccupy_Country = GameUtils.GetChild<Text>(m_objFirstOccupy, "Txt_Country", true);
        m_txtFirstOccupy_Infos = new List<Text>();
        m_txtFirstOccupy_Values = new List<Text>();
        m_txtFirstOccupy_Infos.Add(GameUtils.GetChild<Text>(m_objFirstOccupy, "Txt_Info_1", true));
        m_txtFirstOccupy_Infos.Add(GameUtils.GetChild<Text>(m_objFirstOccupy, "Txt_Info_2", true));
        m_txtFirstOccupy_Values.Add(GameUtils.GetChild<Text>(m_objFirstOccupy, "Txt_Value_1", true));
        m_txtFirstOccupy_Values.Add(GameUtils.GetChild<Text>(m_objFirstOccupy, "Txt_Value_2", true));
        occupyhelp = m_objFirstOccupy.transform.Find("Btn").GetComponent<AorButton>();
        occupyhelp.onClick.AddListener(() => {
            CityFirstOccupyModel.Inst.OpenFirstOccupyRankWindow(showcitydata.Config.id);
        });
        // These registrations last for the panel's whole life, even while it is hidden. The
        // handlers check showcitydata or activeSelf themselves, and OnDestroy removes the
        // registrations.
        Main.Inst.GlobalEvent.AddEvent(MSGQueueState.QueueChange, new YoukiaCore.EventCallBack(UpdateCityState), false, false);
        Main.Inst.GlobalEvent.AddEvent(eNameUI.OnMapCityWallHpChange, new YoukiaCore.EventCallBack(OnCityHpChange), false, false);
        // Fires once per second so OnTimer can refresh the countdown.
        YoukiaCore.TimerManager.AddTimer(1f, new System.Action(OnTimer), false, false, 0);
    }

    /// <summary>
    /// Event argument 0 is the town whose wall HP changed. The panel redraws only when that town
    /// has the same config id as the shown one, so changes to other towns are ignored.
    /// </summary>
    private void OnCityHpChange(params object[] args) {
        if (showcitydata == null) {
            return;
        }
        MapTileTownData townData = args[0] as MapTileTownData;
        if (townData.Config.id == showcitydata.Config.id) {
            SetPanel(townData);
        }
    }

    /// <summary>
    /// Keeps the countdown text in step with the remaining time from CrossBattleSeasonModel for
    /// WuChao cities. While the text stays visible only its content changes. A relayout happens
    /// only when the text switches between shown and hidden, because only that changes the grid
    /// height.
    /// </summary>
    private void OnTimer() {
        if (showcitydata != null && MapTownModel.Inst.CheckIsWuChao(showcitydata.Config)) {
            long remainTime = CrossBattleSeasonModel.Instance.GetRemainEnableAttackWuchaoTime();
            if (remainTime > 0L) {
                m_txtTime.text = Lang.@get("Common_TimeWuChao", GameUtils.GetTimeChineseDesc(remainTime));
                if (!m_txtTime.gameObject.activeSelf) {
                    m_txtTime.gameObject.SetActive(true);
                    richGrid.repositionNow = true;
                    GameUtils.DelayFrameExcute(1, new YoukiaCore.CallBack(() => {
                        RectTransform rect = GetComponent<RectTransform>();
                        // Runs one frame after the reposition request, so the grid height it reads
                        // is current. The height is 110 plus the info text's preferred height plus
                        // the grid height: for example, 110 + 80 + 60 gives 250.
                        rect.sizeDelta = new Vector2(rect.sizeDelta.x, 110f + cityInfo1.preferredHeight + richGrid.GetSumHeight());
                    }));
                }
            } else if (m_txtTime.gameObject.activeSelf) {
                // Time has run out, so the text is hidden and the panel is relaid out once. Later
                // ticks with the text already hidden do nothing.
                m_txtTime.gameObject.SetActive(false);
                richGrid.repositionNow = true;
                GameUtils.DelayFrameExcute(1, new YoukiaCore.CallBack(() => {
                    RectTransform rect = GetComponent<RectTransform>();
                    rect.sizeDelta = new Vector2(rect.sizeDelta.x, 110f + cityInfo1.preferredHeight + richGrid.GetSumHeight());
                }));
            }
        } else if (m_txtTime.gameObject.activeSelf) {
            // No city is shown or it is not a WuChao city, so a countdown still visible from an
            // earlier city is hidden.
            m_txtTime.gameObject.SetActive(false);
            richGrid.repositionNow = true;
            GameUtils.DelayFrameExcute(1, new YoukiaCore.CallBack(() => {
                RectTransform rect = GetComponent<RectTransform>();
                rect.sizeDelta = new Vector2(rect.sizeDelta.x, 110f + cityInfo1.preferredHeight + richGrid.GetSumHeight());
            }));
        }
    }

    /// <summary>
    /// args[0] names the queue type. For a city-state change, args[2] carries the town, and the
    /// panel redraws fully if that town is the shown one. For a give-up change only the give-up
    /// button is rebuilt, without an id check. A hidden panel skips both cases.
    /// </summary>
    private void UpdateCityState(params object[] args) {
        if (!gameObject.activeSelf) {
            return;
        }
        if (showcitydata != null && args[0].Equals(MSGQueueType.MapCityState)) {
            MapTileTownData townData = args[2] as MapTileTownData;
            if (townData.Config.id == showcitydata.Config.id) {
                SetPanel(townData);
            }
        } else if (showcitydata != null && args[0].Equals(MSGQueueType.GivingUpCity)) {
            RefreshTownOperationBtn();
        }
    }

    /// <summary>
    /// Passing null hides the panel and clears the shown city. Otherwise every section is rebuilt
    /// from scratch, so calling this again with fresh data for the same city is how updates reach
    /// the screen.
    /// </summary>
    public void SetPanel(MapTileTownData data) {
        showcitydata = data;
        gameObject.SetActive(showcitydata != null);
        if (showcitydata == null) {
            return;
        }
        // Loads the icon sprite named in the town's mini-map data from the tag-icon atlas. The
        // completion callback does nothing.
        cityTagIcon.LoadImage("Ui/TagIcon/TagIcon2_RGB", MapTownModel.Inst.TownDataS[showcitydata.Config.id].IconSpriteName, new System.Action<AorImage>(_ret => { }), "Ui/TagIcon/TagIcon4");
        cityName.text = showcitydata.Config.name;
        cityLv.text = Lang.@get("Map_CityLv", showcitydata.GetMiniMapData().Lv);
        // The text starts with the wall label, and the wall slider, a child of this text object,
        // shows the numbers.
        string info = Lang.@get("Map_WallNum");
        MiniMapTownData miniMapData = data.GetMiniMapData();
        // The config description is split on the full-width comma. The last segment becomes the
        // buff text, and for capitals the second-to-last becomes the Collect hint. For example,
        // "A，B，C" gives C as the buff and B as the hint.
        string[] desc = showcitydata.Config.describe.Split('，');
        // Granaries show guild ownership and their own buff line. All other cities show power,
        // owner, country and special award text.
        if (!miniMapData.IsGranary()) {
            // Power is listed only on the local map.
            if (MapModel.Inst.currMapType == MapType.Local) {
                info = info + "\n" + Lang.@get("Map_CityPower", showcitydata.Config.Power);
            }
            if (showcitydata.IsNpcCity()) {
                info = info + "\n" + Lang.@get("Map_CityNpcOwner", showcitydata.Config.name);
            } else {
                info = info + "\n" + Lang.@get("Map_CityOwner", showcitydata.armGroupName);
            }
            // A city with no country is labelled and coloured as QunXiong.
            PlayerCountry country = showcitydata.Country == PlayerCountry.None ? PlayerCountry.QunXiong : showcitydata.Country;
            Color32 countryColor = GameUtils.GetCountryNameColor(country);
            // Appended without a newline, so the coloured [country] tag follows the owner name on
            // the same line.
            info += ColorTools.HandlerTextAddColor(countryColor, string.Format("[{0}]", GameUtils.GetCountryName(country)));
            info = info + "\n" + Lang.@get("Map_CityBuff", desc[desc.Length - 1]);
            // King cities add the occupation award text for the country that the mini-map SID maps
            // to. The imperial capital adds a not-yet-open note only when that note is non-empty.
            // Both are preceded by a blank line and followed by a newline.
            if (data.GetMiniMapData().TownType == TownType.KingCity) {
                PlayerCountry kingCountry = MonarchModel.Instance.GetKingCityCountryForSid(data.GetMiniMapData().SID);
                info = info + "\n\n" + ImperialCapitalModel.Instance.GetImperialCapitalOccpuyAwardItemDesc(kingCountry) + "\n";
            } else if (data.GetMiniMapData().TownType == TownType.ImperialCapital) {
                string notOpenDesc = ImperialCapitalModel.Instance.GetImperialCapitalFightNotOpenDesc();
                if (!string.IsNullOrEmpty(notOpenDesc)) {
                    info = info + "\n\n" + notOpenDesc + "\n";
                }
            }
        } else {
            // A granary with no guild name shows the no-guild text as its owner.
            string ownerName = string.IsNullOrEmpty(miniMapData.SociatyName) ? Lang.@get("Map_Cb_NotSociaty") : Lang.@get("Map_Cb_SociatyName", miniMapData.SociatyName);
            info = info + "\n" + Lang.@get("Map_CityOwner", ownerName);
            info = info + "\n" + Lang.@get("Map_CityBuff3", desc[desc.Length - 1]);
        }
        cityInfo1.text = info;
        wallSilder.gameObject.SetActive(true);
        int maxWallHp = showcitydata.MaxWallHp;
        // Both numbers are formatted with GetChineseNum. The slider's max is MaxWallHp and its
        // value is the current HP.
        wallText.text = string.Format("{0}/{1}", GameUtils.GetChineseNum(showcitydata.NowWallHp), GameUtils.GetChineseNum(maxWallHp));
        wallSilder.maxValue = maxWallHp;
        wallSilder.value = showcitydata.NowWallHp;
        // Tech levels for this town keyed by tech id. The dictionary is captured once here and
        // read later by the slot click handlers.
        Dictionary<long, int> techInfo = showcitydata.GetMiniMapData().GetNowTownTechDicForLv();
        for (int i = 0; i < 2; i++) {
            // The config may list fewer than two tech ids, and a missing entry or an id of 0 hides
            // that slot. For example, TechAtrriIds = [301] shows slot 0 and hides slot 1.
            long techId = i < showcitydata.Config.TechAtrriIds.Length ? showcitydata.Config.TechAtrriIds[i] : 0L;
            TownTechItems[i].gameObject.SetActive(techId != 0L);
            if (techId != 0L) {
                MapTownTechConfig config = YoukiaCore.ConfigManager.Instance.GetConfigFromDic<MapTownTechConfig>(showcitydata.Config.TechAtrriIds[i], null);
                // Slots are greyed out when the city is not ours, but they still open the
                // description on click.
                GrayManager.SetGaryWithAllChildren(TownTechItems[i].transform, !showcitydata.IsOurCity());
                TownTechItems[i].SetData(config, true, false);
                TownTechItems[i].SetClick(new System.Action<GameObject>(btn => {
                    ItemInfoViewData viewData = new ItemInfoViewData();
                    viewData.name = config.name;
                    // A tech missing from the level table counts as level 0, and the attribute
                    // text is built at level minus one. Attribute text appears only for our own
                    // city, so other cities show just the config description.
                    int techLv = 0;
                    if (techInfo.ContainsKey(config.id)) {
                        techLv = techInfo[config.id];
                    }
                    string attrDesc = showcitydata.IsOurCity() ? AddAttrModel.Instance.GetAllAttrDesc(config.attr, techLv - 1, ',', false, false) : "";
                    viewData.desc = config.describe + (!string.IsNullOrEmpty(attrDesc) ? "\n" + attrDesc : "");
                    ItemInfoModel.Inst.OpenPanel(viewData, btn.transform.position, false, true);
                }), true);
            }
        }
        // Explore and Collect are hint buttons, greyed out for other players' cities. Their
        // listeners are cleared and re-added on each SetPanel, so each button keeps a single
        // handler for the current city.
        GrayManager.SetGaryWithAllChildren(Explore.transform, !showcitydata.IsOurCity());
        GrayManager.SetGaryWithAllChildren(Collect.transform, !showcitydata.IsOurCity());
        Explore.gameObject.SetActive(MapModel.Inst.currMapType == MapType.Local);
        Explore.onClick.RemoveAllListeners();
        Explore.onClick.AddListener(() => {
            ItemInfoViewData viewData = new ItemInfoViewData();
            viewData.name = Lang.@get("Map_CityBuff2");
            viewData.desc = Lang.@get("Map_GetCityAfter") + Lang.@get("Map_XunFangTip");
            ItemInfoModel.Inst.OpenPanel(viewData, Explore.transform.position, false, true);
        });
        // Collect is shown only for capitals on the local map. Its handler checks IsCapital again
        // before reading the second-to-last description segment.
        Collect.gameObject.SetActive(showcitydata.Config.IsCapital && MapModel.Inst.currMapType == MapType.Local);
        Collect.onClick.RemoveAllListeners();
        Collect.onClick.AddListener(() => {
            if (!showcitydata.Config.IsCapital) {
                return;
            }
            ItemInfoViewData viewData = new ItemInfoViewData();
            viewData.name = Lang.@get("Map_CityBuff2");
            viewData.desc = Lang.@get("Map_GetCityAfter") + desc[desc.Length - 2];
            ItemInfoModel.Inst.OpenPanel(viewData, Collect.transform.position, false, true);
        });
        // Applies the same countdown rule as OnTimer, but sets visibility directly because the
        // whole panel is relaid out below.
        if (MapTownModel.Inst.CheckIsWuChao(showcitydata.Config)) {
            long remainTime = CrossBattleSeasonModel.Instance.GetRemainEnableAttackWuchaoTime();
            if (remainTime > 0L) {
                m_txtTime.text = Lang.@get("Common_TimeWuChao", GameUtils.GetTimeChineseDesc(remainTime));
                m_txtTime.gameObject.SetActive(true);
            } else {
                m_txtTime.gameObject.SetActive(false);
            }
        } else {
            m_txtTime.gameObject.SetActive(false);
        }
        // The first-occupation award button appears only on the local map and only while the city
        // has no OccupyData. Once that data exists, UpdateFirstOccupy shows the occupier block
        // instead.
        OccupyFirst.gameObject.SetActive((showcitydata == null || showcitydata.OccupyData == null) && MapModel.Inst.currMapType == MapType.Local);
        // Requests a reposition now and sizes the panel a frame later, as OnTimer does, because
        // the info text and the visible rows may have changed.
        richGrid.repositionNow = true;
        GameUtils.DelayFrameExcute(1, new YoukiaCore.CallBack(() => {
            RectTransform rect = GetComponent<RectTransform>();
            rect.sizeDelta = new Vector2(rect.sizeDelta.x, 110f + cityInfo1.preferredHeight + richGrid.GetSumHeight());
        }));
        UpdateFirstOccupy();
        RefreshTownOperationBtn();
    }

    /// <summary>
    /// Rebuilds the give-up button for the current city. Replacing onClick with a new event drops
    /// every earlier listener, so repeated refreshes never stack handlers. The button is hidden
    /// while cross-server, for cities that are not ours, and for members whose position value is
    /// above Vice_President. Throughout this method a smaller position value acts as the higher
    /// rank.
    /// </summary>
    private void RefreshTownOperationBtn() {
        townOperationBtn.onClick = new Button.ButtonClickedEvent();
        if (CrossBattleModel.Inst.IsInServer || !showcitydata.IsOurCity() || SociatySystemModel.Inst.MySelf.Position > SociatyPositionType.Vice_President) {
            townOperationBtn.gameObject.SetActive(false);
            return;
        }
        townOperationBtn.gameObject.SetActive(true);
        // The sprite is the cancel variant while a give-up countdown runs and the plain give-up
        // variant otherwise. The image takes the sprite's native size once loaded.
        string spriteName = showcitydata.GetMiniMapData().InGiveUpTimer ? "Town_GiveUp_Cancel" : "Town_GiveUp";
        townOperationBtn.GetComponent<AorImage>().LoadImage("Ui/MapView/MapView_RGB", spriteName, new System.Action<AorImage>(image => {
            image.SetNativeSize();
        }), "Ui/MapView/MapViewMat");
        townOperationBtn.onClick.AddListener(() => {
            // Starting a give-up runs its checks in this order: remaining give-up count, active
            // protection, battle, rank against a queued request, and another city already being
            // abandoned by the guild. The first check that fails shows a floating message and
            // stops.
            if (!showcitydata.GetMiniMapData().InGiveUpTimer) {
                if (SociatySystemModel.Inst.MySociatyData.RemainGiveUpCityCount <= 0) {
                    PopViewManager.Instance.ShowFloatView(Lang.@get("SociatyCityItem_2"), 0.5f, 0f, false);
                    return;
                }
                // Protection blocks the action only while its end time is later than the current
                // time in seconds.
                if (showcitydata.State == MapCityState.Protect && showcitydata.stateTimeEnd > YoukiaCore.TimeKit.GetSecondTime()) {
                    PopViewManager.Instance.ShowFloatView(Lang.@get("SociatyCityItem_4"), 0.5f, 0f, false);
                    return;
                }
                if (showcitydata.State == MapCityState.Fighting) {
                    PopViewManager.Instance.ShowFloatView(Lang.@get("SociatyCityItem_10"), 0.5f, 0f, false);
                    return;
                }
                MSGQueueItemData giveUpQueue = showcitydata.GetMiniMapData().GiveUpQueue;
                if (giveUpQueue != null) {
                    // Arg holds the largest position value allowed to act. For example, Arg 2 lets
                    // values 0 to 2 proceed and rejects 3.
                    int requiredPosition = (int)giveUpQueue.Arg;
                    if ((int)SociatySystemModel.Inst.MySelf.Position > requiredPosition) {
                        string positionName = SociatySystemModel.GetPositionName(requiredPosition);
                        PopViewManager.Instance.ShowFloatView(Lang.@get("SociatyCityItem_8", positionName), 0.5f, 0f, false);
                        return;
                    }
                } else if (SociatySystemModel.Inst.GetSelfSociatyAbandoningCityNum() > 0) {
                    PopViewManager.Instance.ShowFloatView(Lang.@get("SociatyCityItem_9"), 0.5f, 0f, false);
                    return;
                }
                // After the player confirms, the abandon request is sent and the button is rebuilt
                // from its completion callback.
                PopViewManager.Instance.ShowConfirmView(Lang.@get("SociatyCityItem_3"), Lang.@get("Common_Title"), "", new YoukiaCore.CallBack<object[]>(args => {
                    GameNetBase.getNet<SociatySystemNet>().AbandonCity((int)showcitydata.Config.id, new YoukiaCore.CallBack(() => {
                        RefreshTownOperationBtn();
                    }));
                }), null, 0L);
                return;
            }
            // Cancelling is blocked during battle. Otherwise it is allowed only for members whose
            // position value does not exceed the one stored in the give-up queue.
            if (showcitydata.State == MapCityState.Fighting) {
                PopViewManager.Instance.ShowFloatView(Lang.@get("SociatyCityItem_11"), 0.5f, 0f, false);
                return;
            }
            MSGQueueItemData queue = showcitydata.GetMiniMapData().GiveUpQueue;
            int giveUpPosition = (int)queue.Arg;
            if ((int)SociatySystemModel.Inst.MySelf.Position <= giveUpPosition) {
                PopViewManager.Instance.ShowConfirmView(Lang.@get("SociatyCityItem_6"), Lang.@get("Common_Title"), "", new YoukiaCore.CallBack<object[]>(args => {
                    GameNetBase.getNet<SociatySystemNet>().CancelAbandonCity((int)showcitydata.GetMiniMapData().config.id, new YoukiaCore.CallBack(() => {
                        RefreshTownOperationBtn();
                    }));
                }), null, 0L);
                return;
            }
            string giveUpPositionName = SociatySystemModel.GetPositionName(giveUpPosition);
            PopViewManager.Instance.ShowFloatView(Lang.@get("SociatyCityItem_8", giveUpPositionName), 0.5f, 0f, false);
        });
    }

    /// <summary>
    /// Shows the occupier block only on the local map when the city has OccupyData. Rows fill from
    /// the top: city-HP damage if above 0, then army-HP damage if non-zero, and the remaining rows
    /// are blanked. For example, city damage 0 and army damage 500 put the army line in row 0 and
    /// leave row 1 empty.
    /// </summary>
    private void UpdateFirstOccupy() {
        if (showcitydata != null && showcitydata.OccupyData != null && MapModel.Inst.currMapType == MapType.Local) {
            m_txtFirstOccupy_UnionName.text = Lang.@get("Map_FirstOccupy_3", showcitydata.OccupyData.m_strUnionName);
            m_txtFirstOccupy_Country.text = string.Format("[{0}]", GameUtils.GetCountryName(showcitydata.OccupyData.m_nCountry));
            m_txtFirstOccupy_Country.color = GameUtils.GetCountryNameColor(showcitydata.OccupyData.m_nCountry);
            int row = 0;
            if (showcitydata.OccupyData.m_nMaxHurtCityHp > 0) {
                m_txtFirstOccupy_Infos[row].text = Lang.@get("Map_FirstOccupy_1", showcitydata.OccupyData.m_strPlayerName_MaxHurtCityHp);
                m_txtFirstOccupy_Values[row].text = GameUtils.GetChineseNum(showcitydata.OccupyData.m_nMaxHurtCityHp);
                row++;
            }
            if (showcitydata.OccupyData.m_nMaxHurtArmyHp != 0) {
                m_txtFirstOccupy_Infos[row].text = Lang.@get("Map_FirstOccupy_2", showcitydata.OccupyData.m_strPlayerName_MaxHurtArmyHp);
                m_txtFirstOccupy_Values[row].text = GameUtils.GetChineseNum(showcitydata.OccupyData.m_nMaxHurtArmyHp);
                row++;
            }
            for (; row < m_txtFirstOccupy_Infos.Count; row++) {
                m_txtFirstOccupy_Infos[row].text = "";
                m_txtFirstOccupy_Values[row].text = "";
            }
            m_objFirstOccupy.SetActive(true);
            return;
        }
        m_objFirstOccupy.SetActive(false);
    }

    /// <summary>
    /// New delegates are passed for removal. In C# they compare equal to the registered ones
    /// because they wrap the same method on the same instance.
    /// </summary>
    protected override void OnDestroy() {
        base.OnDestroy();
        YoukiaCore.TimerManager.RemoveTimer(new System.Action(OnTimer));
        Main.Inst.GlobalEvent.RemoveEvent(MSGQueueState.QueueChange, new YoukiaCore.EventCallBack(UpdateCityState));
        Main.Inst.GlobalEvent.RemoveEvent(eNameUI.OnMapCityWallHpChange, new YoukiaCore.EventCallBack(OnCityHpChange));
    }
}
