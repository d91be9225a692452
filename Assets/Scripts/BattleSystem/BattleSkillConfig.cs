/*
 * Base for skill configs. GetObject builds the runtime BattleSkill and SetData copies this config
 * onto it; ConfigRef starts as an empty list.
 */
using System;
using System.Collections.Generic;
using YoukiaCore;

namespace BattleSystem
{
    [Serializable]
    public abstract class BattleSkillConfig : Config, IParsableConfig<BattleSkill>, IConfigRef
    {
        List<Config> _configRef = new List<Config>();
        public List<Config> ConfigRef
        {
            get { return _configRef; }
        }

        public abstract BattleSkill GetObject();
        public abstract void SetData(BattleSkill battleSkill);
    }
}
