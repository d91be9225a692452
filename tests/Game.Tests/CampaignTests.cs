using BattleSystem;
using UnityEngine;
using Xunit;
using YoukiaUnity.App;
using YoukiaUnity.Stage;

namespace Game.Tests
{
    /// <summary>
    /// Campaign levels (J15) and the battle's flow (J17): the server stand-in builds the level's battle from the level's rows,
    /// the battle page runs it, the server replays the orders for the result. Level 2 has one attempt a day and one enemy.
    /// </summary>
    public class CampaignTests
    {
        const string Stage = "__AorUISystem/AorUICanvas#/AorUIStage#/MainLayer/";

        /// <summary>
        /// A new role on its last page (until the main page is reached, windows open there), the level's detail window open on it
        /// </summary>
        static string LevelDetail(string account, long level)
        {
            string page = HeroTests.NewRole(account);
            LevelModel.Instance.OnShowLevelDetailWindow(level);
            return page + "LevelDetailWindow/Window#/";
        }

        /// <summary>
        /// What the formation choice of LevelDetailWindow.FightBtn does with formation 1: the fight request, then the battle page behind the loading window
        /// </summary>
        static void Fight()
        {
            GameNetBase.getNet<FightNet>().PveFight(1, (int)LevelModel.Instance.CurrentLevelItemData.config.id, array =>
            {
                YKApplication.Instance.GetManager<StageManager>().CurrentStage.ShowLoading(() =>
                {
                    SGGame.BattleDataErlArray = array;
                    ShowWindowManager.Instance.OpenUI(Def.eWindowType.TS_BattlePage);
                }, 0, eSceneType.PVE);
            });
        }

        [Fact]
        public void ALevelFoughtEndsInTheResultOfTheSimulationAndIsPassedThenAFightWithoutAttemptsLeftIsRefused()
        {
            string detail = LevelDetail("campaign", 2);
            Assert.Equal("2.广宗之战", Play.Text(detail + "UpNode/Title/Text"));
            Assert.Equal("1/1", Play.Text(detail + "UpNode/FightNumBack/FightNum"));
            Fight();
            string over = Stage + "TS_BattlePage/GameOverView/Window#/";
            Play.Until(over + "BtnRoot/closeBtn", 120);
            ThreeKingdomsBattle battle = YKApplication.Instance.GetManager<BattleManager>().Battle;
            Assert.True(battle.IsEnd);
            Assert.Equal(0, battle.VictorCamp);
            Assert.True(GameObject.Find(over + "WinRoot").activeInHierarchy);
            Assert.Null(GameObject.Find(over + "LoseRoot"));
            LevelItemData level = LevelModel.Instance.GetLevelItemData(2);
            Assert.Equal(LevelState.Passed, level.state);
            Assert.Equal(1, level.AllFightTimes);

            // the client's day turns before the server's: the level page counts its attempts afresh, the server refuses
            LevelModel.Instance.ResetLevelFightTime();
            Play.Do("wait 10");
            Assert.Equal(0, level.AllFightTimes);
            Fight();
            Assert.Equal(Lang.get("Receive_error_duplicate_num_limit"), Play.Text("__AorUISystem/AorUICanvas#/AorUIStage#/Layer1/PopWindow/Confirm/Lbl_Content"));
        }
    }
}
