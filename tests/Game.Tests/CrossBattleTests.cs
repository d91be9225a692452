using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The cross-server war's pages (issue 25): its season, buildings, goods moved in and out, spies and end, from inside the war
    /// </summary>
    public class CrossBattleTests
    {
        /// <summary>
        /// The war in its first round (the setting crossWar): a new role of Wei heads a new guild, logs in again (who may join comes with the
        /// login) and enters the war from the map's button; the war's map shows
        /// </summary>
        internal static void InTheWar(string user, string name, string guild)
        {
            Play.Settings["crossWar"] = "3*24*12";
            Screen.Login(user, name);
            Screen.GuildCreated(guild);
            Screen.LoginAgain(user);
            Screen.ClickOnMap("activeBtns/Btn_CrossBattle");
            Screen.Wait(() => CrossBattleModel.Inst.IsInServer && GameObject.Find("MapViewPage/MapTopUIPanel/activeBtns/Btn_ExitCrossBattle") != null, 20, "not in the cross-server war");
        }

        [Fact]
        public void TheSeasonAndBuildingPagesShowTheGroup()
        {
            InTheWar("season_ranked", "Ranked", "Hawks");

            // the season: round 1 of season 1, the group's roles ranked by their score
            Screen.Click(Screen.Until("RightView/SeasonBtn", "SeasonBtn"));
            Transform season = Screen.Until("CrossBattleSeasonWindow/Window#", "Window#");
            Assert.Equal("1", season.Find("Info/Txt_Round").GetComponent<Text>().text);
            Assert.Contains("Ranked", Screen.Texts("GroupRank/PersonalRank/ScrollList/Grid", "Txt_Name"));

            // the group ranking gives the role's own place; the award page lists the tables' awards
            Screen.Click(season.Find("RightBtns/Btn_PersonalScore"));
            Text rank = Screen.Until("CrossBattleSeasonGroupRankWindow/Window#/Panel/Personal/Txt_Rank", "Txt_Rank").GetComponent<Text>();
            Screen.Wait(() => rank.text != "");
            Assert.Equal((1 + System.Array.IndexOf(Screen.Texts("Personal/RankScroll/Grid", "Txt_Name").ToArray(), "Ranked")).ToString(), rank.text);
            Screen.Click(Screen.Until("CrossBattleSeasonGroupRankWindow/Window#/Panel/closeBtn", "closeBtn"));
            Screen.Click(season.Find("RightBtns/Btn_Award"));
            Assert.Equal(new[] { "第1名", "第2-3名" }, Screen.Texts("SingleRound/UnionRank/RankScroll/Grid", "Txt_Rank"));
            Screen.Click(Screen.Until("CrossBattleSeasonAwardWindow/Window#/Panel/closeBtn", "closeBtn"));
            Screen.Click(season.Find("closeBtn"));

            // the war's buildings: the guild's tab asks the guild's (none built yet)
            Screen.Click(Screen.Until("RightView/BuildButton", "BuildButton"));
            Screen.ClickTag("CrossServeraWarBuildingView/PageTag", 1);
            Text none = Screen.Until("CrossServeraWarBuildingView/NoBuild/NoBuilddes", "NoBuilddes").GetComponent<Text>();
            Screen.Wait(() => none.text == Lang.get("CrossServeraWarBuildingViewdes2"));
        }
    }
}
