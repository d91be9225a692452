using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Welfare (J38) and activities (J37): the daily sign-in gives its reward once a day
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
            string hub = SocialPlay.Open("TS_MainButtomView/RightView/ActionBtn", "ActivityView");
            string list = hub + "Window#/Panel/ScrollList/Panel";
            Play.Until(() => GameObject.Find(list) != null && GameObject.Find(list).transform.childCount > 0 && GameObject.Find(list).transform.GetChild(0).Find("switch").childCount > 0, "no activity listed");
            Transform entry = GameObject.Find(list).transform.GetChild(0).Find("switch").GetChild(0);
            Play.Do("click " + list + "/" + entry.parent.parent.name + "/switch/" + entry.name + "[0]/Btn");
            return SocialPlay.Window("ExchangeActivityWindow");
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
