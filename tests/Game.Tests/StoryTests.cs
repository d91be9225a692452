using BattleSystem;
using UnityEngine;
using Xunit;
using YoukiaUnity.App;
using YoukiaUnity.Stage;

namespace Game.Tests
{
    /// <summary>
    /// Issue 10: the duel show, battle reports, story scenes and the tutorial
    /// </summary>
    public class StoryTests
    {
        const string Chat = "Layer1/GameStoryChatWindow/Window#";
        const string Solo = "TS_BattlePage/Content/BattleSoloView";

        /// <summary>
        /// What the formation choice of LevelDetailWindow.FightBtn does with formation 1: the fight request, then the battle page behind the loading window
        /// </summary>
        static void Fight(long levelId)
        {
            LevelModel.Instance.CurrentLevelItemData = LevelModel.Instance.GetLevelItemData(levelId);
            GameNetBase.getNet<FightNet>().PveFight(1, (int)levelId, array =>
            {
                YKApplication.Instance.GetManager<StageManager>().CurrentStage.ShowLoading(() =>
                {
                    SGGame.BattleDataErlArray = array;
                    ShowWindowManager.Instance.OpenUI(Def.eWindowType.TS_BattlePage);
                }, 0, eSceneType.PVE);
            });
        }

        const string Talk = "Layer1/GuideTalkView";

        /// <summary>
        /// The player comes back with the scene's teaching switch (Main.IsShowTeach) on: logs out, then in again to the main page
        /// </summary>
        static void ComeBackTaught(string account)
        {
            Play.Start();
            Main.Inst.IsShowTeach = true;
            Play.Do("input TS_LoginPage/InputID " + account, "click TS_LoginPage/LoginnButton");
            Play.Until("TS_MainPage/UpMoveNode/RoleView/head/lv");
        }

        [Fact]
        public void TheTutorialsFirstStepsAdvanceAndTheServerKeepsTheStep()
        {
            Play.NewRole("guide21", "学徒");
            ComeBackTaught("guide21");
            Assert.Equal("主公，欢迎来到城中！", Play.Text(Talk + "/context/Text"));
            Assert.Equal("军师", Play.Text(Talk + "/context/npc_left/name"));
            Play.Do("wait 5", "click " + Talk);
            Assert.Equal("先去关卡里立些战功吧。", Play.Text(Talk + "/context/Text"));

            // the server kept the step reached: the next time the tutorial goes on from there, and past its last step it stays done
            ComeBackTaught("guide21");
            Assert.Equal("先去关卡里立些战功吧。", Play.Text(Talk + "/context/Text"));
            Play.Do("wait 5", "click " + Talk, "wait 5");
            Assert.Null(GameObject.Find(Talk));
            ComeBackTaught("guide21");
            Play.Do("wait 30");
            Assert.Null(GameObject.Find(Talk));
            Assert.DoesNotContain("GuideView", Play.Errors());
        }
    }
}
