using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The player's profile, tasks and rankings, from the main page
    /// </summary>
    public class ProfileTests
    {
        /// <summary>
        /// Opens the profile from the main page's head button, and the rename window from it; returns the rename window's path
        /// </summary>
        static string OpenRename(string name)
        {
            // The name given to Enter is the one the profile is then expected to show.
            SocialPlay.Enter(name);
            // The path returned by SocialPlay.Open is a prefix, so child nodes are reached by
            // adding their relative path to it.
            string info = SocialPlay.Open("UpMoveNode/RoleView/head", "PlayerInfoView") + "Window#/Lord/Info/";
            Assert.Equal(name, Play.Text(info + "Txt_Name"));
            Play.Do("click " + info + "Btn_ChangeName");
            // Callers add InputField, EnsureBtn or HintTip to this path.
            return SocialPlay.Window("ChangeNickNameWindow") + "Confirm/";
        }

        /// <summary>
        /// Types the name, submits it and accepts the confirmation popup that follows; window must
        /// end with a slash because node names are appended to it directly.
        /// </summary>
        static void Rename(string window, string newName)
        {
            Play.Do("input " + window + "InputField " + newName, "click " + window + "EnsureBtn");
            // The confirm popup appears only after EnsureBtn is clicked, so it is awaited before
            // its button is clicked.
            Play.Until("PopWindow/Confirm/Op/Btn_Sure");
            Play.Do("click PopWindow/Confirm/Op/Btn_Sure");
        }

        [Fact]
        public void TheRoleIsRenamedForItsIngots()
        {
            string window = OpenRename("Renamer");
            Rename(window, "Renamed");

            // The rename window closing is the sign that the server accepted the rename; the
            // checks below would otherwise read the old state.
            Play.Until(() => GameObject.Find(SocialPlay.Stage + "Layer1/ChangeNickNameWindow") == null, "rename window stays");
            Assert.Equal("Renamed", Play.Text(SocialPlay.MainPage + "PlayerInfoView/Window#/Lord/Info/Txt_Name"));
            // A rename costs 100 ingots: with rmb set to 1000 in the settings, Res1 must read 900.
            Assert.Equal((int.Parse(Play.Settings["rmb"]) - 100).ToString(), Play.Text(SocialPlay.MainPage + "UpMoveNode/MoneyTitle/Res1"));
        }

        [Fact]
        public void ARenamedRoleWaitsForItsNextRenameAfterLoggingInAgain()
        {
            // Ticks make the account unique for each run, so the second login below finds only the
            // role made here.
            string account = "renamer" + System.DateTime.Now.Ticks;
            // NewRole is used instead of SocialPlay.Enter because the account name is needed again
            // for the second login.
            Play.NewRole(account, "Waiter");
            string info = SocialPlay.Open("UpMoveNode/RoleView/head", "PlayerInfoView") + "Window#/Lord/Info/";
            Play.Do("click " + info + "Btn_ChangeName");
            Rename(SocialPlay.Window("ChangeNickNameWindow") + "Confirm/", "Waited");

            // Start logs the current player out while Main is still running, so the same account
            // logs in again below.
            Play.Start();
            Play.Do("input TS_LoginPage/InputID " + account, "click TS_LoginPage/LoginnButton");
            // The role already exists, so the login goes straight to the main page without the
            // role pages.
            Play.Until("TS_MainPage/UpMoveNode/RoleView/head/lv");
            info = SocialPlay.Open("UpMoveNode/RoleView/head", "PlayerInfoView") + "Window#/Lord/Info/";
            Assert.Equal("Waited", Play.Text(info + "Txt_Name"));
            // the login brings the role's 体力 at its most (VipConfig's StaminaLimit), so no recovery is counted from time 0
            int pve = WorldMapTests.Have(ResType.Res_Pve);
            // The stamina text reads current/limit, and both parts must equal the amount the role
            // has.
            Assert.Equal(pve + "/" + pve, Play.Text(info + "Txt_Tili"));
            Play.Do("click " + info + "Btn_ChangeName");
            string window = SocialPlay.Window("ChangeNickNameWindow") + "Confirm/";
            // The tip's fixed wording is removed so that only the countdown is left; it starts at
            // 23:59 because the rename was just made.
            Assert.StartsWith("23:59:", Play.Text(window + "InputField/Placeholder").Replace(Lang.get("ChangeNickName_Tip8", ""), ""));
            // While the wait runs, the input cannot be typed into.
            Assert.False(GameObject.Find(window + "InputField").GetComponent<AorInputField>().interactable);
        }

        [Fact]
        public void ANameTheCodeRefusesIsRefusedWithItsMessage()
        {
            // Taken is entered first so that the name is already in use when Samename tries to
            // take it.
            SocialPlay.Enter("Taken");
            string window = OpenRename("Samename");

            // Typing the role's own current name is refused in the window itself, before any
            // request is sent.
            Play.Do("input " + window + "InputField Samename");
            Assert.Equal(Lang.get("ChangeNickName_Tip3"), Play.Text(window + "HintTip"));

            // This refusal comes from the server's reply and shows in the confirm popup's content,
            // not in the hint.
            Rename(window, "Taken");
            Assert.Equal(Lang.get("Receive_error_same_name"), Play.Text("PopWindow/Confirm/Lbl_Content"));
        }

        [Fact]
        public void AFinishedTaskGivesItsRewardOnce()
        {
            SocialPlay.Enter("Tasker");
            // The task window opens on the main-line tab, whose first task is already finished for
            // a new role, so its button offers to claim it.
            string task = SocialPlay.Open("TS_MainButtomView/RightView/QuestBtn", "TaskWindow");
            Assert.Equal("初登主位", Play.Text(task + "TaskPanel/TaskShowNode/MainLineTask/Title/Writing"));
            Assert.Equal(Lang.get("Task_Get"), Play.Text(task + "AwardPanel/GoToBtn/Writing"));

            Play.Do("click " + task + "AwardPanel/GoToBtn");
            // The claimed reward is 100 ingots: with rmb set to 1000, Res1 must reach 1100.
            string rmb = (int.Parse(Play.Settings["rmb"]) + 100).ToString();
            Play.Until(() => Play.Text(SocialPlay.MainPage + "UpMoveNode/MoneyTitle/Res1") == rmb, "no reward");
            // the claimed task leaves the main line; the next one is still to be done
            Play.Until(() => Play.Text(task + "TaskPanel/TaskShowNode/MainLineTask/Title/Writing") == "小有所成", "claimed task stays");
            // Once the next task is shown, the same button turns from claim into go.
            Assert.Equal(Lang.get("Task_GoTo"), Play.Text(task + "AwardPanel/GoToBtn/Writing"));

            // 前往 on the task to be done goes where its TaskGoTo points (the campaign's level page) and closes the tasks
            Play.Do("click " + task + "AwardPanel/GoToBtn");
            // The level page showing, and the task panel being gone, are what make the go button's
            // effect visible.
            Play.Until(SocialPlay.Stage + "MainLayer/LevelView/fbdi");
            Assert.Null(GameObject.Find(task + "AwardPanel"));
        }

        /// <summary>
        /// The daily tab: recruiting soldiers once finishes its daily task; the task's points open the first chest, not yet the second
        /// </summary>
        [Fact]
        public void ADailyTaskDoneGivesThePointsThatOpenAChest()
        {
            SocialPlay.Enter("Daily");
            // Building 10002's function hint opens the barracks window.
            CampaignTests.Click("FloatUIBackLayer#/10002/ActiveNode/BuildingFunctionHint/Tip/BuildingFunctionHint");
            Play.Until("BarracksWindow/Window#/Before/leftBtn");
            // Recruiting 10 soldiers is the daily task's goal, and the confirm popup below must be
            // accepted before the recruit is sent.
            Play.Do("input BarracksWindow/Window#/Before/chooseCount/InputField 10", "click BarracksWindow/Window#/Before/leftBtn");
            CampaignTests.Click(SocialPlay.Stage + "Layer1/PopWindow/Confirm/Op/Btn_Sure");
            // The model's idle count is polled because the soldiers arrive through the server's
            // reply.
            Play.Until(() => BarracksModel.Inst.Data.IdleSoldierCount == 10, "no soldiers recruited");
            CampaignTests.Click("BarracksWindow/Window#/closeBtn");

            string task = SocialPlay.Open("TS_MainButtomView/RightView/QuestBtn", "TaskWindow");
            // Tab 1 is the daily tab; the points start at 0 for a new role.
            Play.Do("click " + task + "RightPageTagPref/1/UnSelect");
            string chests = task + "TaskPanel/TaskShowNode/TaskWindow_ChestS/";
            Assert.Equal(Lang.get("Task_CurrentIntegral", 0), Play.Text(chests + "LOGO/Writing"));
            Assert.Equal("招募士兵", Play.Text(task + "TaskPanel/TaskShowNode/ScrollList/Content/0/Title/Writing"));
            Assert.Equal(Lang.get("Task_Get"), Play.Text(task + "AwardPanel/GoToBtn/Writing"));
            Play.Do("click " + task + "AwardPanel/GoToBtn");
            // Claiming opens an award window, which must be closed before the points text can be
            // read again.
            Play.Do("click " + SocialPlay.Window("GetAwardWindow") + "Window#/sureBtn");
            // The recruit task's 50 points are what the first chest needs.
            Play.Until(() => Play.Text(chests + "LOGO/Writing") == Lang.get("Task_CurrentIntegral", 50), "no points");

            Play.Do("click " + chests + "AwardBoxContent/ItemPref(Clone)");
            // The first chest's award window lists 1000 of item 90005.
            Assert.Equal("1000", Play.Text(SocialPlay.Window("GetAwardWindow") + "Window#/Sv/grid/90005/bottonRightTextBG/Text"));
            // The second chest (index [1]) is clicked and 30 frames are run; no award window
            // appearing shows that 50 points do not reach it.
            Play.Do("click " + SocialPlay.Window("GetAwardWindow") + "Window#/sureBtn", "click " + chests + "AwardBoxContent/ItemPref(Clone)[1]", "wait 30");
            Assert.Null(GameObject.Find(SocialPlay.Stage + "Layer1/GetAwardWindow"));
        }

        /// <summary>
        /// The main page's task bar shows the main line's task to claim, claims it, then shows the next one to be done
        /// </summary>
        [Fact]
        public void TheTaskBarClaimsTheFinishedTaskAndShowsTheNext()
        {
            SocialPlay.Enter("Hinted");
            string bar = SocialPlay.Bottom + "TaskHintBar/";
            Assert.Equal("主公等级达到1级", Play.Text(bar + "Description"));
            // The claim icon is awaited, as the bar shows it only once the task's state has
            // arrived.
            Play.Until(bar + "GotoBtn/GetAwardIcon");
            Play.Do("click " + bar + "GotoBtn");
            // The award window from the claim is closed so that the bar can move on to the next
            // task.
            Play.Do("click " + SocialPlay.Window("GetAwardWindow") + "Window#/sureBtn");

            Play.Until(() => Play.Text(bar + "Description") == "主公等级达到5级", "the next task is not shown");
            Play.Until(bar + "GotoBtn/GoToIcon");
            // activeSelf is checked on the claim icon because a hidden node cannot be found by
            // path.
            Assert.False(GameObject.Find(bar + "GotoBtn").transform.Find("GetAwardIcon").gameObject.activeSelf);
            // The claim adds 100 ingots to the rmb setting's amount, the same reward as from the
            // task window.
            Assert.Equal((int.Parse(Play.Settings["rmb"]) + 100).ToString(), Play.Text(SocialPlay.MainPage + "UpMoveNode/MoneyTitle/Res1"));
        }

        [Fact]
        public void TheRankingListsTheRoles()
        {
            // Ranked1 is entered before Ranked2, so it is the older role of the two.
            SocialPlay.Enter("Ranked1");
            SocialPlay.Enter("Ranked2");
            string rank = SocialPlay.Open("UpMoveNode/RightTopView/setting/RankListBtn", "RankListWindow");
            // The list is filled after the server's reply, so more than one row means both roles
            // may be listed.
            Play.Until(() => GameObject.Find(rank + "GridViewNode/RankView/RankContent").transform.childCount > 1, "no roles listed");

            Transform rows = GameObject.Find(rank + "GridViewNode/RankView/RankContent").transform;
            int mine = Row(rows, "Ranked2"), first = Row(rows, "Ranked1");
            // equal feats: the role made first stands first
            Assert.True(first > 0 && mine == first + 1);
            // SelfRankInfo reads the last role entered (Ranked2), so it must show the place found
            // for it.
            Assert.Equal(Lang.get("RankList_My") + Lang.get("RankList_Rank") + "<color=#7fb05e>" + mine + "</color>", Play.Text(rank + "SelfRankInfo"));
        }

        [Fact]
        public void ThePowerRankingListsTheRolesByThePowerTheirMainPageShows()
        {
            SocialPlay.Enter("Weak");
            SocialPlay.Enter("Strong");
            // the first hero into the first formation
            string slot = SocialPlay.Open("TS_MainButtomView/DownMoveNode/Mask/node/formatBtn", "FormationView") + "Panel/ShowFormationPanel/root/0/item(Clone)/0";
            // Each step's node is awaited before it is clicked, and 10 frames are run after the
            // click so that the next window can open.
            foreach (string path in new[] { slot, "FormationSelectRoleView/ListPanelForHero/ScrollList/Content/0/BtnGet", "FormationView/closeBtn" })
            {
                Play.Until(path);
                Play.Do("click " + path, "wait 10");
            }

            string rank = SocialPlay.Open("UpMoveNode/RightTopView/setting/RankListBtn", "RankListWindow");
            // the second tab of the personal rankings, as `show` lists it
            string tab = rank + "LeftTabS/LeftTabItemPref(Clone)[1]";
            Assert.Equal(Lang.get("RankPersonalReferType_MaxFightCapacity"), Play.Text(tab + "/Label"));
            Play.Do("click " + tab);
            Assert.Equal(Lang.get("RankPersonalReferType_MaxFightCapacity"), Play.Text(rank + "GridViewNode/PersonalHeader/Title5"));

            Transform rows = GameObject.Find(rank + "GridViewNode/RankView/RankContent").transform;
            // The rows are polled until both roles appear, since they are filled in after the
            // tab's request.
            Play.Until(() => rows.childCount > 1 && Row(rows, "Weak") > 0 && Row(rows, "Strong") > 0, "the roles are not listed");
            // Row is counted from 1, so the child index is the place minus 1.
            string power = rows.GetChild(Row(rows, "Strong") - 1).Find("FifthWriting").GetComponent<UnityEngine.UI.Text>().text;
            // The ranking's power for Strong must equal what its main page shows; this is polled
            // because the main page may update later.
            Play.Until(() => Play.Text(SocialPlay.MainPage + "UpMoveNode/RoleView/fightingValue/Text") == power, "the main page shows another power than " + power);
            Assert.Equal("0", rows.GetChild(Row(rows, "Weak") - 1).Find("FifthWriting").GetComponent<UnityEngine.UI.Text>().text);
            Assert.True(int.Parse(power) > 0 && Row(rows, "Strong") < Row(rows, "Weak"));
            for (int i = 1; i < rows.childCount; i++)
            {
                // Each row is compared with the row after it, so powers must never rise going down
                // the list; with one row nothing is compared.
                Assert.True(int.Parse(rows.GetChild(i - 1).Find("FifthWriting").GetComponent<UnityEngine.UI.Text>().text) >= int.Parse(rows.GetChild(i).Find("FifthWriting").GetComponent<UnityEngine.UI.Text>().text));
            }
            Assert.Equal(Lang.get("RankList_My") + Lang.get("RankList_Rank") + "<color=#7fb05e>" + Row(rows, "Strong") + "</color>", Play.Text(rank + "SelfRankInfo"));
        }

        [Fact]
        public void TheGuildRankingListsAGuildByItsLevel()
        {
            // A guild needs a fresh account, so a unique one is logged in through Screen instead
            // of SocialPlay.
            Screen.Login("rank_guild" + System.DateTime.Now.Ticks, "Banner");
            Screen.CreateGuild("Lions");
            Screen.Until("SociatyInfoWindow/Panel0", "Panel0");

            string rank = SocialPlay.Open("UpMoveNode/RightTopView/setting/RankListBtn", "RankListWindow");
            // Tab 1 on the right switches the ranking to guilds, whose fifth column is the level.
            Play.Do("click " + rank + "RightPageTagPref/1/UnSelect");
            Assert.Equal(Lang.get("RankArmyGroupReferType_LV"), Play.Text(rank + "GridViewNode/SociatyHeader/Title5"));
            Transform rows = GameObject.Find(rank + "GridViewNode/RankView/RankContent").transform;
            // The guild name is in FourthWriting for guild rows, and "<color" shows that the
            // own-rank line has been filled in.
            Play.Until(() => rows.childCount > 0 && Row(rows, "Lions", "FourthWriting") > 0 && Play.Text(rank + "SelfRankInfo").Contains("<color"), "the guild is not listed");
            int place = Row(rows, "Lions", "FourthWriting");
            // SecondWriting holds the leader's name in a guild row.
            Assert.Equal("Banner", rows.GetChild(place - 1).Find("SecondWriting").GetComponent<UnityEngine.UI.Text>().text);
            // A new guild is at level 1.
            Assert.Equal("1", rows.GetChild(place - 1).Find("FifthWriting").GetComponent<UnityEngine.UI.Text>().text);
            Assert.Equal(Lang.get("RankType_ArmyGroup") + Lang.get("RankList_Rank") + "<color=#7fb05e>" + place + "</color>", Play.Text(rank + "SelfRankInfo"));

            // the guild's row opens its info
            Screen.Click(rows.GetChild(place - 1));
            // Clicking the row opens the guild's info window, which shows its name and leader.
            Transform info = Screen.Until("ArmyGroupInfoWindow/InfoRoot", "InfoRoot");
            Assert.Equal("Lions", info.Find("SociatyName/Text").GetComponent<UnityEngine.UI.Text>().text);
            Assert.Equal("Banner", info.Find("PresidentName/Text").GetComponent<UnityEngine.UI.Text>().text);
        }

        [Fact]
        public void TheSettingsAndTheSeasonOpenFromTheirButtons()
        {
            SocialPlay.Enter("Settler");
            string setting = SocialPlay.Open("UpMoveNode/RightTopView/setting/Btn_Setting", "SettingView");
            // Switching the music off swaps its off button for the on button.
            Play.Do("click " + setting + "Btn_Music_off");
            Play.Until(setting + "Btn_Music_on");
            Play.Do("click " + setting + "Btn_Close");
            // The close button disappearing is the sign that the settings window has closed.
            Play.Until(() => GameObject.Find(setting + "Btn_Close") == null, "the settings stay open");

            Play.Do("click " + SocialPlay.Bottom + "DownMoveNode/mapViewBtn");
            Transform season = Screen.Until("MapTopUIPanel/season", "season");
            Screen.Click(season);
            Transform window = Screen.Until("MapViewPage/SeasonWindow", "SeasonWindow");
            // The season button's label is the current season's config name.
            Assert.Equal(season.Find("Text").GetComponent<UnityEngine.UI.Text>().text, SeasonModel.Instance.GetCurSeasonConfig().name);
            // The first season entry is the current one, shown in colour, and the second entry has
            // a fixed name.
            Assert.Equal("<color=#7fb05e>" + SeasonModel.Instance.GetCurSeasonConfig().name + "</color>", window.Find("Info/Season_1/Txt_Name").GetComponent<UnityEngine.UI.Text>().text);
            Assert.Equal("夏", window.Find("Info/Season_2/Txt_Name").GetComponent<UnityEngine.UI.Text>().text);
        }

        /// <summary>
        /// A new role's prosperity is its table's initial value (no building adds to it yet), full: the main page shows it, and its
        /// window the same with the bonus of the first level it reaches
        /// </summary>
        [Fact]
        public void TheProsperityShowsOnTheMainPageAndItsWindow()
        {
            SocialPlay.Enter("Prosper");
            // Config 1 of the prosperity table gives the initial value: 500 there means "500/500"
            // is expected.
            int initial = YoukiaCore.ConfigManager.Instance.GetConfigFromDic<FlourishConfig>(1).initValue;
            string full = initial + "/" + initial;
            Play.Until(() => Play.Text(SocialPlay.MainPage + "UpMoveNode/RightTopView/Flourish/Txt_Value") == full, "the main page shows no prosperity");
            string window = SocialPlay.Open("UpMoveNode/RightTopView/Flourish", "FlourishWindow") + "Window#/";
            Assert.Equal(full, Play.Text(window + "Value"));
            // The full-width comma joins the first level's text (at 100) and the city HP
            // attribute's name.
            Assert.StartsWith(Lang.get("Flourish_ReachMaxValue", 100) + "，" + Lang.get("CityAttr_Hp"), Play.Text(window + "MaxAttr"));
            // At full prosperity there is nothing to recover, so the timer shows zero.
            Assert.Equal("00:00:00", Play.Text(window + "RecoverTime"));
        }

        /// <summary>
        /// The buff button counts the fight buffs in force over their kinds; a buff item used from the bag puts its buff in force,
        /// and the buffs' window shows its time left
        /// </summary>
        [Fact]
        public void ABuffItemUsedShowsItsBuffInForce()
        {
            SocialPlay.Enter("Buffed");
            string button = SocialPlay.MainPage + "UpMoveNode/RightTopView/Mask/activeBtns/Btn_MainBuff";
            // Buff_BtnName is formatted as buffs in force over kinds: 0 of 2 for a new role.
            Assert.Equal(Lang.get("Buff_BtnName", 0, 2), Play.Text(button + "/Text"));
            string bag = SocialPlay.Open(ShopTests.BagButton, "BagWindow");
            // ShopTests.Item finds the bag's node for the named item, and the info panel's button
            // uses it.
            Play.Do("click " + bag + "ListPanel/ScrollList/Grid/" + ShopTests.Item(bag, "攻击令").name, "click " + bag + "BagItemInfoPanel/Btn");
            Play.Until(() => Play.Text(button + "/Text") == Lang.get("Buff_BtnName", 1, 2), "the buff is not in force");

            Play.Do("click " + bag + "closeBtn");
            string rows = SocialPlay.Open("UpMoveNode/RightTopView/Mask/activeBtns/Btn_MainBuff", "MainBuffView") + "Window#/List/";
            Assert.Equal("攻击增益", Play.Text(rows + "Item(Clone)/Name"));
            // The buff lasts an hour and is checked soon after use, so its time left is 01:00:00
            // or 00:59 and some seconds.
            Assert.Matches("^(01:00:00|00:59:)", Play.Text(rows + "Item(Clone)/Time"));
            // The second kind has no buff in force.
            Assert.Equal(Lang.get("Buff_NotActive"), Play.Text(rows + "Item(Clone)[1]/Time"));
        }

        /// <summary>
        /// Each push kind is a bit of the setting's mask: switching the first two off leaves the third as it was; the
        /// troops' return is the server's (/game/drama/setting) and comes back on from it for a new role
        /// </summary>
        [Fact]
        public void PushesSwitchedOffStaySoAndNoOtherChanges()
        {
            SocialPlay.Enter("Pusher");
            bool[] before = Pushes(), after;
            // The seventh switch (troops' return) starts on, so setting it false below is a
            // change.
            Assert.True(before[6]);
            // Switches 0, 1 and 6 are clicked once each; Pushes left the settings window open on
            // the push list.
            Play.Do("click " + SocialPlay.MainPage + "SettingView/PushSetting/ScrollList/Panel/ItemPref(Clone)[0]/Toggle",
                "click " + SocialPlay.MainPage + "SettingView/PushSetting/ScrollList/Panel/ItemPref(Clone)[1]/Toggle",
                "click " + SocialPlay.MainPage + "SettingView/PushSetting/ScrollList/Panel/ItemPref(Clone)[6]/Toggle",
                "click " + SocialPlay.MainPage + "SettingView/Btn_Close");
            Play.Until(() => GameObject.Find(SocialPlay.MainPage + "SettingView") == null, "the settings stay open");

            after = Pushes();
            // Only the clicked switches differ, and switch 6 is off whatever it was before; the
            // list must have seven entries for the arrays to match.
            Assert.Equal(new[] { !before[0], !before[1], before[2], before[3], before[4], before[5], false }, after);
        }

        /// <summary>
        /// Opens the settings' push list and reads its switches
        /// </summary>
        static bool[] Pushes()
        {
            // Every call opens the settings window anew, so the test must close it between reads.
            string setting = SocialPlay.Open("UpMoveNode/RightTopView/setting/Btn_Setting", "SettingView");
            Play.Do("click " + setting + "Btn_Push");
            Transform list = Play.Until(setting + "PushSetting/ScrollList/Panel").transform;
            // The third row is checked against the technology-complete push kind, which confirms
            // the order that the test's indexes rely on.
            Assert.Equal(Lang.get("Setting_push_" + (int)PushType.PUSH_KEJI_COMPLETE), list.GetChild(2).Find("nameTxt").GetComponent<UnityEngine.UI.Text>().text);
            bool[] on = new bool[list.childCount];
            for (int i = 0; i < on.Length; i++)
            {
                // The toggle's state is read as shown on screen.
                on[i] = list.GetChild(i).Find("Toggle").GetComponent<UnityEngine.UI.Toggle>().isOn;
            }
            return on;
        }

        /// <summary>
        /// The place (from 1) of a role's row in the ranking (a guild's: by its name's column), 0 if it is not listed
        /// </summary>
        static int Row(Transform rows, string name, string column = "SecondWriting")
        {
            // Rows are scanned from the top, so for a repeated name the first match wins.
            for (int i = 0; i < rows.childCount; i++)
            {
                if (rows.GetChild(i).Find(column).GetComponent<UnityEngine.UI.Text>().text == name)
                {
                    // Places count from 1, so the first child gives 1 and 0 can stand for "not
                    // listed".
                    return i + 1;
                }
            }
            return 0;
        }
    }
}
