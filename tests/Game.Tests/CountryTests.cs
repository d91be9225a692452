using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Country, monarch court, imperial capital and cross-server war (issue 12), from the main page
    /// </summary>
    public class CountryTests
    {
        [Fact]
        public void ARoleChangesItsCountry()
        {
            Screen.Login("country_mover", "Mover");

            Play.Do("click RightTopView/Mask/activeBtns/Btn_ChangeCountry");
            Transform change = Screen.Until("ChangeCountry", "ChangeCountry");
            Assert.False(change.Find("Gird/0").gameObject.activeSelf);
            Screen.Click(change.Find("Gird/2"));
            Screen.Click(change.Find("Btn_Confirm"));
            Screen.Click(Screen.Until("PopWindow/Confirm/Op/Btn_Sure", "Btn_Sure"));
            Screen.Wait(() => !ShowWindowManager.Instance.IsWindowExist(Def.eWindowType.ChangeCountry));

            // the window of the new country hides the country the role is in: Wu now, no longer Wei
            ShowWindowManager.Instance.OpenUI(Def.eWindowType.ChangeCountry);
            change = Screen.Until("ChangeCountry", "ChangeCountry");
            Assert.True(change.Find("Gird/0").gameObject.activeSelf);
            Assert.False(change.Find("Gird/2").gameObject.activeSelf);
            Assert.False(ChangeCountryModel.Instance.CheckChangeCountryEnableShow());
        }

        [Fact]
        public void TheOfficialPostsAreListedWithTheirHolders()
        {
            Screen.Login("country_official", "Official");

            // as the role's profile opens them (PlayerInfoController)
            OfficialModel.Instance.SendGetOfficialInfo(() => ShowWindowManager.Instance.OpenUI(Def.eWindowType.Official2rdWindow));
            Screen.Until("Official2rdWindow/ScrollView", "ScrollView");

            List<string> posts = Screen.Texts("ScrollView/Grid", "Title/Writing");
            Assert.True(posts.Count >= 2, string.Join(",", posts) + Play.Errors());
            Assert.Contains("校尉", posts[0]);
            Assert.Contains("将军", posts[1]);
            string holders = Screen.Texts("ScrollView/Grid", "Top/Condition2/Value")[0];
            Assert.EndsWith("/100", holders);
            Assert.NotEqual("0/100", holders);
        }

        [Fact]
        public void ChangingCountryInAGuildIsRefused()
        {
            Screen.Login("country_member", "Member");
            GameNetBase.getNet<SociatySystemNet>().Create("Oxen", 111, uid => SociatySystemModel.Inst.MySociatyData.CreatSuccessfully("Oxen", uid, 111));
            Screen.Wait(() => SociatySystemModel.Inst.HasSociaty());

            Play.Do("click RightTopView/Mask/activeBtns/Btn_ChangeCountry");
            Transform change = Screen.Until("ChangeCountry", "ChangeCountry");
            Screen.Click(change.Find("Btn_Confirm"));

            // the code's check (ChangeCountryModel.CheckChangeCountryEnable: ChangeCountry_Tip_5) keeps the role in Wei
            Assert.False(ChangeCountryModel.Instance.CheckChangeCountryEnable(PlayerCountry.Wu));
            Assert.True(ShowWindowManager.Instance.IsWindowExist(Def.eWindowType.ChangeCountry));
            Assert.False(change.Find("Gird/0").gameObject.activeSelf);
            Assert.True(ChangeCountryModel.Instance.CheckChangeCountryEnableShow());
        }

        [Fact]
        public void TheCrossServerWarInfoListsTheGuildsOfTheGroup()
        {
            Screen.Login("cross_viewer", "Viewer");
            new OtherPlayer("cross_guild_head", "Lion", 1).Send("/game/corps/create", "name", "Lions", "banner", 111);

            ShowWindowManager.Instance.OpenUI(Def.eWindowType.CrossBattleInfoWindow);
            Screen.Until("CrossBattleInfoWindow/InfoPanel", "InfoPanel");
            Assert.Contains("Lions", Screen.Texts("InfoPanel/Grid", "Sociaty"));
            Assert.Equal(3, Screen.Texts("TagPanel/Grid", "Ground").Count);
        }

        [Fact]
        public void TheCrossServerWarRankingIsRead()
        {
            Screen.Login("cross_ranked", "Ranked");
            ShowWindowManager.Instance.OpenUI(Def.eWindowType.CrossBattleRankWindow);
            Screen.Until("CrossBattleRankWindow/Window#/Panel/PersonalRank", "PersonalRank");
            Assert.Equal("1", Screen.Texts("PersonalRank/ScrollList/Grid", "Rank")[0]);

            CrossBattleRankData read = null;
            CrossBattleRankModel.Instance.GetCrossBattleRankListData(CrossBattleRankSourceType.Person, CrossBattleRankType.Score,
                CrossBattleModel.Inst.CurSeasonOrder, CrossBattleModel.Inst.CurGroundOrder, data => read = data);
            Screen.Wait(() => read != null);
            Assert.Contains(read.PersonalRankList, row => row.Name == "Ranked" && row.UnionName == "");
        }
    }

    /// <summary>
    /// What a user of the launcher does: the login, clicks, typing; and what shows
    /// </summary>
    public static class Screen
    {
        /// <summary>
        /// A new role of the name in Wei (country 1), on the main page
        /// </summary>
        public static void Login(string user, string name)
        {
            Play.NewRole(user, name, 1);
        }

        /// <summary>
        /// The main page's guild button
        /// </summary>
        public static void OpenGuild()
        {
            Play.Do("click TS_MainButtomView/DownMoveNode/Mask/node/guildBtn");
        }

        /// <summary>
        /// Runs frames until an active node whose path ends with the given part shows (name: its last part), and a few more
        /// for its controller to start
        /// </summary>
        public static Transform Until(string pathEnd, string name, int seconds = 10)
        {
            Transform found = null;
            Wait(() => (found = Find(pathEnd, name)) != null, seconds, "not shown: " + pathEnd);
            Play.Do("wait 10");
            return found;
        }

        static Transform Find(string pathEnd, string name)
        {
            foreach (Transform t in UnityEngine.Object.FindObjectsOfType<Transform>())
            {
                if (t.name == name && t.gameObject.activeInHierarchy && Path(t).EndsWith(pathEnd))
                {
                    return t;
                }
            }
            return null;
        }

        public static void Wait(Func<bool> done, int seconds = 10, string what = "not reached in time")
        {
            Play.Until(done, what, seconds);
        }

        public static string Path(Transform t)
        {
            return t.parent == null ? t.name : Path(t.parent) + "/" + t.name;
        }

        public static void Click(Transform t)
        {
            Play.Do("click " + Path(t));
        }

        public static void Input(Transform t, string text)
        {
            Play.Do("input " + Path(t) + " " + text);
        }

        /// <summary>
        /// Clicks the tag of the index on a PageTagManager (its tags are named 0, 1 ...)
        /// </summary>
        public static void ClickTag(string pathEnd, int index)
        {
            Transform tags = Until(pathEnd, pathEnd.Substring(pathEnd.LastIndexOf('/') + 1));
            Click(tags.Find(index + "/UnSelect"));
        }

        /// <summary>
        /// The texts of a child of each shown row of a list (rows under the node at the path end)
        /// </summary>
        public static List<string> Texts(string pathEnd, string child)
        {
            Transform list = Until(pathEnd, pathEnd.Substring(pathEnd.LastIndexOf('/') + 1));
            Play.Do("wait 10");
            List<string> texts = new List<string>();
            foreach (Transform row in list)
            {
                if (row.gameObject.activeSelf)
                {
                    texts.Add(row.Find(child).GetComponent<Text>().text);
                }
            }
            return texts;
        }

        /// <summary>
        /// The message of the pop window (PopViewManager.ShowPopView)
        /// </summary>
        public static string PopText()
        {
            return Until("PopWindow/Confirm/Lbl_Content", "Lbl_Content").GetComponent<Text>().text;
        }
    }
}
