/*
 * Role-creation stage that adds nothing to GameStage; its scene-loaded hook only calls the base.
 */
using YoukiaGame;
using YoukiaUnity.App;
using BattleSystem;

namespace Demo.Stage
{
    public class CreateRoleStage : GameStage
    {
        public CreateRoleStage(StageConfig cfg, GUITreeComponent cpt)
            : base(cfg, cpt)
        {
        }

        protected override void OnSceneLoaded()
        {
            base.OnSceneLoaded();
        }
    }
}
