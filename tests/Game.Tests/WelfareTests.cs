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

            // the same day again: the day is signed, a click shows the item only
            Play.Do("click " + day1 + "BagItem", "wait 30");
            Assert.Null(GameObject.Find(SocialPlay.Stage + "Layer1/GetAwardWindow"));
        }
    

        [Fact]
        public void ExchangeActivityListsItsStagesAndAnExchangeIsMade()
        {
            SocialPlay.Enter("Trader1");
            string hub = SocialPlay.Open("TS_MainButtomView/RightView/ActionBtn", "ActivityView");
            string list = hub + "Window#/Panel/ScrollList/Panel";
            Play.Until(() => GameObject.Find(list) != null && GameObject.Find(list).transform.childCount > 0 && GameObject.Find(list).transform.GetChild(0).Find("switch").childCount > 0, "no activity listed");
            Transform entry = GameObject.Find(list).transform.GetChild(0).Find("switch").GetChild(0);
            entry.name = "Exchange";
            Play.Do("click " + list + "/" + entry.parent.parent.name + "/switch/Exchange/Btn");

            string window = SocialPlay.Window("ExchangeActivityWindow");
            string stages = window + "Window#/Panel/panel/ScrollList/Panel";
            Assert.Equal(2, Shown(Play.Until(stages).transform));
            string first = stages + "/" + GameObject.Find(stages).transform.GetChild(0).name + "/";
            Assert.Equal("0/3", Play.Text(first + "stateBack/Text"));
            Assert.Equal("5", Play.Text(window + "Window#/Panel/panel/Top/Back/Text"));

            Play.Do("click " + first + "btn");
            Play.Do("click " + window + "Window#/Panel/BuyWindow/Buy/BuyBtn");
            string award = SocialPlay.Window("GetAwardWindow");
            Assert.Equal("1000", Play.Text(award + "Window#/Sv/grid/90005/bottonRightTextBG/Text"));
            Play.Do("click " + award + "Window#/sureBtn");

            Assert.Equal("1/3", Play.Text(first + "stateBack/Text"));
            Assert.Equal("4", Play.Text(window + "Window#/Panel/panel/Top/Back/Text"));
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
