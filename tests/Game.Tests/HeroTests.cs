using System.Collections.Generic;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Heroes, recruiting and handbooks (J09-J11): a new role's heroes and experience books are the server's settings
    /// (cards, goods); the tavern's lotteries and the handbook's rows are the client's tables
    /// </summary>
    public class HeroTests
    {
        const string Stage = "__AorUISystem/AorUICanvas#/AorUIStage#/MainLayer/";

        /// <summary>
        /// Logs a new account in and creates its role; until the main page is there the windows open on the last page
        /// </summary>
        static string NewRole(string account)
        {
            Play.Start();
            Play.Do("input " + Stage + "TS_LoginPage/InputID " + account, "click " + Stage + "TS_LoginPage/LoginnButton");
            Play.Until(Stage + "RoleSelectPage/Bottom/Btn_Sure");
            Play.Do("wait 30", "input " + Stage + "RoleSelectPage/Bottom/InputField " + account, "click " + Stage + "RoleSelectPage/Bottom/Btn_Sure");
            Play.Until(Stage + "RoleCreatePage/okBtn");
            Play.Do("wait 30", "click " + Stage + "RoleCreatePage/Country1", "click " + Stage + "RoleCreatePage/okBtn", "wait 60");
            return Stage + "RoleCreatePage/";
        }

        static void Click(string path)
        {
            Play.Until(path);
            Play.Do("wait 1", "click " + path, "wait 10");
        }

        static List<RoleData> Roster()
        {
            return BagManager.Inst.GetRoleDataByCountry(PlayerCountry.None);
        }

        [Fact]
        public void AHeroLevelledUpWithExperienceBooksShowsItsNewLevel()
        {
            string page = NewRole("levelup");
            ShowWindowManager.Instance.OpenUI(Def.eWindowType.HeroView);
            Click(page + "HeroView/ListPanelForHero/ScrollList/Grid/0/Btn");
            string info = page + "HeroWindow/HeroWindow_Info/HeroWindow_Info/";
            Assert.EndsWith("1", Play.Text(info + "Attr/Level/Lbl_Level"));

            Click(info + "Attr/Level/Btn_LevelUp");
            Click(info + "AddEXPPanel/Panel/root/ListPanel/Grid/BagItem");
            Click(page + "UseExperienceBookView/Confirm/Btn_Sure");
            Assert.EndsWith("2", Play.Text(info + "Attr/Level/Lbl_Level"));
        }
    }
}
