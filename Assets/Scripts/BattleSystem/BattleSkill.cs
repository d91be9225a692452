/*
 * Base of every battle skill. It keeps the config passed to SetConfig, which stays null until
 * then, and subclasses do their work in OnEvent.
 */
using System.Collections.Generic;
using YoukiaCore;

namespace BattleSystem
{
    public abstract class BattleSkill : IActionEvent, IConfigurable<BattleSkillConfig>
    {
        private BattleSkillConfig _config;
        public BattleSkillConfig Config
        {
            get { return _config; }
        }
        public void SetConfig(BattleSkillConfig config)
        {
            this._config = config;
        }

        public abstract void OnEvent(Avatar avatar, Dictionary<string, object> processData);
    }
}
