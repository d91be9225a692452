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

        const string Level = Stage + "LevelView/";

        /// <summary>
        /// A new role's main page, its campaign button, the level clicked on the level page: the level's detail window
        /// </summary>
        static string LevelDetail(string account, long level)
        {
            Play.NewRole(account, account);
            Play.Until(() => !LoadingController.IsShowLoading, "the loading window over the main page", 20);
            Play.Do("click TS_MainButtomView/RightView/FbButton");
            return ClickLevel(level);
        }

        static string ClickLevel(long level)
        {
            string item = Level + "fbdi/lastRoot/levelRoot/" + level + "/icon";
            Play.Until(item);
            Play.Do("click " + item);
            return Level + "LevelDetailWindow/Window#/";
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
            Play.Until(over + "BtnRoot/closeBtn", 60);
            ThreeKingdomsBattle battle = YKApplication.Instance.GetManager<BattleManager>().Battle;
            Assert.True(battle.IsEnd);
            Assert.Equal(0, battle.VictorCamp);
            Assert.True(GameObject.Find(over + "WinRoot").activeInHierarchy);
            Assert.Null(GameObject.Find(over + "LoseRoot"));
            LevelItemData level = LevelModel.Instance.GetLevelItemData(2);
            Assert.Equal(1, level.AllFightTimes);

            // back on the level page the level shows its stars
            Play.Do("click " + over + "BtnRoot/closeBtn");
            Play.Until(Level + "fbdi/lastRoot/levelRoot/2/starRoot/StarGrid", 20);
            Assert.Equal(LevelState.Passed, level.state);
            Assert.Equal(level.GotStarCount, GameObject.Find(Level + "fbdi/lastRoot/levelRoot/2/starRoot/StarGrid").transform.childCount);

            // the client's day turns before the server's: the level page counts its attempts afresh, the server refuses
            LevelModel.Instance.ResetLevelFightTime();
            Play.Do("wait 10");
            Assert.Equal(0, level.AllFightTimes);
            Assert.Equal("1/1", Play.Text(ClickLevel(2) + "UpNode/FightNumBack/FightNum"));
            Fight();
            Assert.Equal(Lang.get("Receive_error_duplicate_num_limit"), Play.Text("__AorUISystem/AorUICanvas#/AorUIStage#/Layer1/PopWindow/Confirm/Lbl_Content"));
        }
    }
}
