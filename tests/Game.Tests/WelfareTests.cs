using UnityEngine;
using YoukiaCore;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Welfare and activities: the daily sign-in gives its reward once a day
    /// </summary>
    public class WelfareTests
    {
        const string SignInButton = "UpMoveNode/RightTopView/Mask/activeBtns/Button0";

        [Fact]
        public void DailySignInGivesItsRewardOnceAndTheDayShowsSigned()
        {
            SocialPlay.Enter("Signer1");
            string view = SocialPlay.Open(SignInButton, "SignInView");
            string day1 = view + "Window#/Panel/ScrollList/Panel/" + Play.Until(view + "Window#/Panel/ScrollList/Panel").transform.GetChild(0).name + "/";
            Assert.False(GameObject.Find(day1 + "Signed") != null);

            Play.Do("click " + day1 + "BagItem");
            string award = SocialPlay.Window("GetAwardWindow");
            Assert.Equal("1000", Play.Text(award + "Window#/Sv/grid/90005/bottonRightTextBG/Text"));
            Play.Do("click " + award + "Window#/sureBtn");
            Play.Until(day1 + "Signed");

            // the same day again: the day is signed, a click asks for the item's info only (ItemInfoModel), no second sign-in
            Play.Do("click " + day1 + "BagItem", "wait 30");
            Assert.Null(GameObject.Find(SocialPlay.Stage + "Layer1/GetAwardWindow"));
        }


        /// <summary>
        /// The first online gift can be taken from the start: its button says so once the client's message queue has let its
        /// countdown of 0 seconds go (a click before that shows the gift's info only); the next one counts down 10 minutes
        /// </summary>
        [Fact]
        public void TheOnlineGiftIsTakenWhenItsButtonSaysSo()
        {
            SocialPlay.Enter("Online1");
            string gift = SocialPlay.MainPage + "UpMoveNode/RightTopView/Mask/activeBtns/Button2";
            Play.Until(() => GameObject.Find(gift + "/Text") != null && Play.Text(gift + "/Text") == Lang.get("OnlineGift_CanGet"), "the gift cannot be taken");
            Play.Do("click " + gift);
            string award = SocialPlay.Window("GetAwardWindow");
            Assert.Equal("500", Play.Text(award + "Window#/Sv/grid/90005/bottonRightTextBG/Text"));
            Play.Do("click " + award + "Window#/sureBtn");
            Play.Until(() => Play.Text(gift + "/Text").StartsWith("00:09:") || Play.Text(gift + "/Text").StartsWith("00:10:"), "the next gift does not count down");
        }

        /// <summary>
        /// The first week: day 1's goal already reached (the new role's two heroes) is claimed once; the day's discounted goods are
        /// bought at their discount, once
        /// </summary>
        [Fact]
        public void TheFirstWeeksGoalIsClaimedAndItsDiscountBoughtOnce()
        {
            SocialPlay.Enter("Weekly");
            string week = SocialPlay.Open("UpMoveNode/RightTopView/Mask/activeBtns/Btn_Strategy", "FirstWeekWindow");
            string goal = week + "TaskPanel/TaskList/Panel/0/";
            Assert.Equal("拥有2名武将", Play.Text(goal + "Title/Text"));
            Assert.Equal(Lang.get("OnlineGift_CanGet"), Play.Text(goal + "GetBtn/Text"));
            Play.Do("click " + goal + "GetBtn");
            Assert.Equal("50", Play.Text(SocialPlay.Window("GetAwardWindow") + "Window#/Sv/grid/90101/bottonRightTextBG/Text"));
            Play.Do("click " + SocialPlay.Window("GetAwardWindow") + "Window#/sureBtn");
            Play.Until(() => Play.Text(week + "TaskPanel/TaskList/Panel/1/GetBtn/Text") == Lang.get("Task_HasFinish"), "the goal is not claimed");
            string rmb = SocialPlay.MainPage + "UpMoveNode/MoneyTitle/Res1";
            Assert.Equal((int.Parse(Play.Settings["rmb"]) + 50).ToString(), Play.Text(rmb));

            Play.Do("click " + week + "BottomPageTag/1/UnSelect");
            Assert.Equal(Lang.get("Shop_NowPrice", 50 + Lang.get("Res_Rmb")), Play.Text(week + "ShopPanel/NowPrice"));
            Play.Do("click " + week + "ShopPanel/BuyBtn");
            Play.Do("click " + SocialPlay.Window("GetAwardWindow") + "Window#/sureBtn");
            Play.Until(week + "ShopPanel/BuyLimit");
            Assert.Equal(Play.Settings["rmb"], Play.Text(rmb));
            Play.Do("click " + week + "ShopPanel/BuyBtn");
            Play.UntilFloat(Lang.get("ShopModel_2"));
            Assert.Equal(Play.Settings["rmb"], Play.Text(rmb));
        }

        /// <summary>
        /// A first-week type red point set up for a type and a day shows that day's state: day 1's discount is on sale, day 2's not yet
        /// </summary>
        [Fact]
        public void TheFirstWeeksTypeRedPointShowsTheDayItIsGiven()
        {
            SocialPlay.Enter("Weekday");
            string week = SocialPlay.Open("UpMoveNode/RightTopView/Mask/activeBtns/Btn_Strategy", "FirstWeekWindow");
            string point = week + "BottomPageTag/1/UnSelect/RedPointPref";
            Play.Until(point + "/Tip");
            Play.Until(point).GetComponent<RedPointPref>().InitFirstWeekActivity_Type(ShowPanelType.ZheKouQiangGou, 2);
            Assert.False(Play.Until(point).transform.Find("Tip").gameObject.activeSelf);
        }

        [Fact]
        public void ExchangeActivityListsItsStagesAndAnExchangeIsMade()
        {
            string window = OpenExchange("Trader1");
            string stages = window + "Window#/Panel/panel/ScrollList/Panel";
            Assert.Equal(2, Shown(Play.Until(stages).transform));
            string first = Stage(window, 0);
            Assert.Equal("0/3", Play.Text(first + "stateBack/Text"));
            Assert.Equal("5", Play.Text(window + "Window#/Panel/panel/Top/Back/Text"));

            Assert.Equal("1000", Exchange(window, first, "90005"));

            Assert.Equal("1/3", Play.Text(first + "stateBack/Text"));
            Assert.Equal("4", Play.Text(window + "Window#/Panel/panel/Top/Back/Text"));
        }

        [Fact]
        public void StageExchangedUpToItsLimitIsGreyedAndGivesNothingMore()
        {
            string window = OpenExchange("Trader2");
            string second = Stage(window, 1);
            Assert.Equal("50", Exchange(window, second, "90101"));
            Assert.Equal("1/1", Play.Text(second + "stateBack/Text"));

            Play.Do("click " + second + "btn", "wait 30");

            Assert.False(GameObject.Find(window + "Window#/Panel/BuyWindow") != null);
            Assert.Null(GameObject.Find(SocialPlay.Stage + "Layer1/GetAwardWindow"));
            Assert.Equal("3", Play.Text(window + "Window#/Panel/panel/Top/Back/Text"));
        }

        /// <summary>
        /// A new role opens the activities from the main page, and the exchange activity's window from its entry
        /// </summary>
        static string OpenExchange(string name)
        {
            SocialPlay.Enter(name);
            return OpenActivity(0, "ExchangeActivityWindow");
        }

        /// <summary>
        /// Opens the activities from the main page and clicks the go button of the entry at the place (0 the first; the activities in
        /// progress by their serial number: 兑换, 武功争霸, 城池争夺, 主城争先, 过关斩将, 讨伐首领, 七日签到, 礼包兑换, VIP礼包; then those to come); returns the window's path
        /// </summary>
        static string OpenActivity(int place, string window)
        {
            string hub = SocialPlay.Open("TS_MainButtomView/RightView/ActionBtn", "ActivityView");
            string list = hub + "Window#/Panel/ScrollList/Panel";
            Play.Until(() => GameObject.Find(list) != null && GameObject.Find(list).transform.childCount > place && GameObject.Find(list).transform.GetChild(place).Find("switch").childCount > 0, "no activity listed");
            Transform entry = GameObject.Find(list).transform.GetChild(place).Find("switch").GetChild(0);
            Play.Do("click " + list + "/" + entry.parent.parent.name + "/switch/" + entry.name + "[0]/Btn");
            return SocialPlay.Window(window);
        }

        /// <summary>
        /// The feats contest: its score target counts the role's feats, its ranking lists the role in its place, the place awards come
        /// from the activity's RankAward rows; the second term, not started, tells when it starts
        /// </summary>
        [Fact]
        public void TheFeatsContestRanksTheRolesAndShowsItsAwards()
        {
            SocialPlay.Enter("Contender");
            string window = OpenActivity(1, "PersonRankActivityWindow") + "Window#/Panel/";
            Assert.EndsWith("0</color>/100", Play.Text(window + "panel0/ScrollList/Panel/0/tittleBack/Text"));
            Play.Do("click " + window + "TopPageTagPref/1/UnSelect");
            Transform rows = Play.Until(window + "panel1/ScrollList/Panel/0").transform.parent;
            int place = 0;
            for (int i = 0; i < rows.childCount; i++)
            {
                place = rows.GetChild(i).Find("playerName").GetComponent<UnityEngine.UI.Text>().text == "Contender" ? i + 1 : place;
            }
            Assert.True(place > 0);
            Assert.EndsWith(place + "</color>", Play.Text(window + "panel1/Top/myRank"));

            Play.Do("click " + window + "panel1/Top/previewBtn");
            string awards = SocialPlay.Window("ActivityPreviewAwardWindow") + "Window#/Panel/ScrollList/Panel/";
            Assert.Equal("500", Play.Text(awards + "0/ScrollList/Panel/0/bottonRightTextBG/Text"));
            Assert.Equal("2~3", Play.Text(awards + "1/Txt_Rank"));
            Play.Do("click " + SocialPlay.MainPage + "ActivityPreviewAwardWindow/Window#/closeBtn", "click " + SocialPlay.MainPage + "PersonRankActivityWindow/Window#/closeBtn");

            Play.Do("click " + SocialPlay.MainPage + "ActivityView/Window#/Panel/ScrollList/Panel/9");
            string tip = SocialPlay.Window("ActivityTipWindow");
            Assert.Equal(ConfigManager.Instance.GetConfigFromDic<ActivityConfig>(1704).Tip, Play.Text(tip + "ScrollList/Panel/des"));
        }

        /// <summary>
        /// The guild contest (军团争雄): a new guild is ranked, its row with the guild's flag
        /// </summary>
        [Fact]
        public void TheGuildContestRanksANewGuildWithItsFlag()
        {
            Screen.Login("contest_head" + System.DateTime.Now.Ticks, "Chief");
            Screen.CreateGuild("Pumas");
            Screen.Until("SociatyInfoWindow/Panel0", "Panel0");
            Play.Do("click SociatySystemView/closeBtn");
            string rows = OpenActivity(2, "SociatyRankActivityWindow") + "Window#/Panel/panel1/ScrollList/Panel";
            Play.Until(() => System.Linq.Enumerable.Any(Play.Until(rows).GetComponentsInChildren<UnityEngine.UI.Text>(), t => t.name == "sociatyName" && t.text == "Pumas"), "the guild is not ranked");
            Assert.DoesNotContain("SetFlag", Play.Errors());
        }

        /// <summary>
        /// The seven days' sign-in: the first day is signed for its award, the next waits for its day
        /// </summary>
        [Fact]
        public void TheTimedSignInSignsTheFirstDayOnce()
        {
            SocialPlay.Enter("Timesigner");
            string days = OpenActivity(6, "TimeSignInActivityWindow") + "Window#/Panel/panel/ScrollList/Panel/";
            Assert.Equal(Lang.get("TS_MainPage_7"), Play.Text(days + "0/btn/Text"));
            Assert.Equal(Lang.get("FirstWeekTaskPanel_1"), Play.Text(days + "1/btn/Text"));
            Play.Do("click " + days + "0/btn");
            Assert.Equal("1000", Play.Text(SocialPlay.Window("GetAwardWindow") + "Window#/Sv/grid/90005/bottonRightTextBG/Text"));
            Play.Do("click " + SocialPlay.Window("GetAwardWindow") + "Window#/sureBtn");
            Play.Until(() => GameObject.Find(days + "0/btn") == null, "the first day stays to sign");
            Assert.Equal(Lang.get("FirstWeekTaskPanel_1"), Play.Text(days + "1/btn/Text"));
        }

        /// <summary>
        /// The palace treasure from the main page: without a token the draw asks to buy one; a bought token pays a draw, which gives the
        /// integral of a draw and lists its award in the record
        /// </summary>
        [Fact]
        public void APalaceTreasureDrawSpendsABoughtTokenForItsIntegral()
        {
            SocialPlay.Enter("Seeker");
            string window = SocialPlay.Open("UpMoveNode/RightTopView/Mask/activeBtns/Btn_PalaceTreasure", "PalaceTreasureActivityWindow");
            Play.Do("click " + window + "RollPanel/DrawOne");
            CampaignTests.Click(window + "HintWindow/Sure");
            CampaignTests.Click(window + "ExchangeWindow/Buy/BuyBtn");
            Play.Do("click " + SocialPlay.Window("GetAwardWindow") + "Window#/sureBtn");
            Assert.Equal((int.Parse(Play.Settings["rmb"]) - 20).ToString(), Play.Text(SocialPlay.MainPage + "UpMoveNode/MoneyTitle/Res1"));
            Play.Until(() => Play.Text(window + "RollPanel/MidBG/Deposit/Writing") == "1", "no token bought");

            Play.Do("click " + window + "RollPanel/DrawOne");
            Play.Until(() => Play.Text(window + "RightPanel/IntegralShop/Deposit/Writing") == "10", "the draw gives no integral", 60);
            Assert.Equal("0", Play.Text(window + "RollPanel/MidBG/Deposit/Writing"));
            Assert.Equal("49", Play.Text(window + "RollPanel/MidBG/LeftTimesBG/LeftTimes/Writing"));
            Assert.Contains("*", Play.Text(window + "RightPanel/MyRecord/ScrollRect/Grid/0/Left"));
        }

        /// <summary>
        /// The recharge activities from the main page: each tier against what the role recharged (nothing: recharge is unpaid), and
        /// their button to recharge; the main page's mount forge button opens the second daily recharge
        /// </summary>
        [Fact]
        public void TheRechargeActivitiesShowTheirTiersAgainstTheUnpaidRecharge()
        {
            SocialPlay.Enter("Recharger");
            string tiers = SocialPlay.Open("UpMoveNode/RightTopView/Mask/activeBtns/Button5", "TotalRechargeActivityWindow") + "Window#/Panel/panel/ScrollList/Panel/";
            Assert.Equal("0/60", Play.Text(tiers + "0/stateBack/Text"));
            Assert.Equal(Lang.get("EveryDayRechargeActivityWindow_1"), Play.Text(tiers + "0/btn/Text"));
            Play.Do("click " + tiers + "0/btn");
            Play.Until(SocialPlay.MainPage + "VIPView/Info/VipView_Info/Recharge");

            string daily = SocialPlay.Open("UpMoveNode/RightTopView/Mask/activeBtns/Btn_MountForge", "EveryDayRechargeActivityTwoWindow") + "Window#/Panel/InfoRoot/";
            Assert.Equal("6", Play.Text(daily + "CurrentCount/NeedRecharge_0/RemainCount"));
            Assert.Equal("60", Play.Text(daily + "ScrollList/Panel/0/bottonRightTextBG/Text"));
        }

        /// <summary>
        /// The activities' gift code: a code of the server's list gives its gift once, the same code again is refused
        /// </summary>
        [Fact]
        public void AGiftCodeGivesItsGiftOnce()
        {
            SocialPlay.Enter("Coded");
            string hub = SocialPlay.Open("TS_MainButtomView/RightView/ActionBtn", "ActivityView");
            string entry = Play.Until(hub + "Window#/Panel/ScrollList/Panel/7/switch/1002$1002").name;
            string code = hub + "Window#/Panel/ScrollList/Panel/7/switch/" + entry + "/";
            Play.Do("input " + code + "InputField SANGUO2024", "click " + code + "Btn");
            Assert.Equal("100", Play.Text(SocialPlay.Window("GetAwardWindow") + "Window#/Sv/grid/90101/bottonRightTextBG/Text"));
            Play.Do("click " + SocialPlay.Window("GetAwardWindow") + "Window#/sureBtn");
            Assert.Equal((int.Parse(Play.Settings["rmb"]) + 100).ToString(), Play.Text(SocialPlay.MainPage + "UpMoveNode/MoneyTitle/Res1"));

            Play.Do("click " + code + "Btn");
            Assert.Equal(Lang.get("Receive_error_gift_code_used"), Play.Text("PopWindow/Confirm/Lbl_Content"));
        }

        /// <summary>
        /// The VIP gift bags from the activities: the bag of the role's VIP level is bought and used at once
        /// </summary>
        [Fact]
        public void TheVipGiftBagOfTheRolesLevelIsBoughtAndUsed()
        {
            SocialPlay.Enter("Vipped");
            string bags = OpenActivity(8, "VipGiftView") + "Window#/Panel/DataList/Panel/";
            Assert.Equal(Lang.get("Vip_Gift_Tip1", 0), Play.Text(bags + "0/Title/Text"));
            Play.Do("click " + bags + "0/SureBtn");
            Assert.Equal("50", Play.Text(SocialPlay.Window("GetAwardWindow") + "Window#/Sv/grid/90101/bottonRightTextBG/Text"));
            Assert.Equal((int.Parse(Play.Settings["rmb"]) - 10 + 50).ToString(), Play.Text(SocialPlay.MainPage + "UpMoveNode/MoneyTitle/Res1"));
        }

        /// <summary>
        /// The red packets from the main page: the packets that recharges give, with what a role may get of each (none yet: recharge is unpaid)
        /// </summary>
        [Fact]
        public void TheRedPacketsShowWhatARoleMayGet()
        {
            SocialPlay.Enter("Packeted");
            string grid = SocialPlay.Open("UpMoveNode/RightTopView/Mask/activeBtns/Btn_RedPack", "RedPackView") + "Item/ItemList/Grid/";
            Assert.Equal("小红包", Play.Text(grid + "OnlyBagItem/nameBG/Text"));
            Assert.Equal("大红包", Play.Text(grid + "OnlyBagItem[1]/nameBG/Text"));
            Play.Do("click " + grid + "OnlyBagItem");
            Assert.Contains(Lang.get("RedPack_Desc_Bag_2", 0), Play.Text(SocialPlay.Window("ItemInfoWindow") + "Panel/Desc"));
        }

        static string Stage(string window, int index)
        {
            string stages = window + "Window#/Panel/panel/ScrollList/Panel";
            return stages + "/" + Play.Until(stages).transform.GetChild(index).name + "/";
        }

        /// <summary>
        /// Exchanges a stage once, confirming in the window's confirm box; returns the number of the award (an item or resource id) shown
        /// </summary>
        static string Exchange(string window, string stage, string award)
        {
            Play.Do("click " + stage + "btn", "click " + window + "Window#/Panel/BuyWindow/Buy/BuyBtn");
            string awards = SocialPlay.Window("GetAwardWindow");
            string number = Play.Text(awards + "Window#/Sv/grid/" + award + "/bottonRightTextBG/Text");
            Play.Do("click " + awards + "Window#/sureBtn");
            return number;
        }

        static int Shown(Transform list)
        {
            int shown = 0;
            foreach (Transform child in list)
            {
                shown += child.gameObject.activeSelf ? 1 : 0;
            }
            return shown;
        }
    }
}
