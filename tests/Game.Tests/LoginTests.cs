/*
 * Four xUnit facts drive the login page through Play's scripted inputs and clicks, then check the
 * main page's country sprite, level and money, or the pop-up's message.
 */
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Log in, create a role, pick a country and reach the main page, against the server stand-in
    /// </summary>
    public class LoginTests
    {
        [Fact]
        public void ANewAccountCreatesItsRoleAndReachesTheMainPageWithItsData()
        {
            // The third argument picks the country: 2 shows here as the Shu sprite, and 1 as Wei
            // in the next test.
            Play.NewRole("login-new", "诸葛亮", 2);

            Assert.Equal("Shu", Play.Until("TS_MainPage/UpMoveNode/RoleView/Country").GetComponent<UnityEngine.UI.Image>().sprite.name);
            Assert.Equal("1", Play.Text("TS_MainPage/UpMoveNode/RoleView/head/lv"));
            Assert.Equal(Play.Settings["rmb"], Play.Text("TS_MainPage/UpMoveNode/MoneyTitle/Res1"));
        }

        [Fact]
        public void AnAccountWithARoleGoesStraightToTheMainPage()
        {
            Play.NewRole("login-again", "庞统", 1);

            Play.Start();
            // Start shows the login page again, so the same account logs in a second time.
            Play.Do("input TS_LoginPage/InputID login-again", "click TS_LoginPage/LoginnButton");
            Play.Until("TS_MainPage/UpMoveNode/RoleView/head/lv");
            // With no role select page, the existing role skips creation.
            Assert.Null(GameObject.Find("RoleSelectPage"));
            Assert.Equal("Wei", Play.Until("TS_MainPage/UpMoveNode/RoleView/Country").GetComponent<UnityEngine.UI.Image>().sprite.name);
        }

        [Fact]
        public void ATakenNameIsRefusedWithItsMessage()
        {
            Play.NewRole("login-first", "司马懿");

            Play.Start();
            // A second account tries the first one's role name.
            Play.Do("input TS_LoginPage/InputID login-second", "click TS_LoginPage/LoginnButton");
            Play.Until("RoleSelectPage/Bottom/InputField");
            Play.Do("input RoleSelectPage/Bottom/InputField 司马懿", "click RoleSelectPage/Bottom/Btn_Sure");

            Assert.Equal(Lang.get("Receive_error_same_name"), Play.Text("PopWindow/Confirm/Lbl_Content"));
            // After the refusal, the role creation page is never opened.
            Assert.Null(GameObject.Find("RoleCreatePage"));
        }

        [Fact]
        public void LoggingInWithNoAccountNameAsksForOne()
        {
            Play.Start();
            // An input with no text leaves the account field empty.
            Play.Do("input TS_LoginPage/InputID", "click TS_LoginPage/LoginnButton");

            Assert.Equal(Lang.get("Tips_LoginName"), Play.Text("PopWindow/Confirm/Lbl_Content"));
        }
    }
}
