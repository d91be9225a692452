/*
 * A skill whose OnEvent does nothing when fired; it only carries the base config.
 */
using System.Collections.Generic;
using YoukiaCore;

namespace BattleSystem
{
    public class SummonSkill : BattleSkill
    {
        public override void OnEvent(Avatar avatar, Dictionary<string, object> processData)
        {
        }
    }
}
