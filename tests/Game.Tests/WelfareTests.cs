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
    }
}
