/*
 * Stores a floating value, 10 by default, which SetData replaces with the value from the
 * FloatingEffectConfig.
 */
using YoukiaCore;

namespace BattleSystem
{
    // 加浮动值的属性值效果
    public class FloatingEffect : BattleEffect
    {
        // 浮动值
        public double FloatingValue = 10;

        public override void SetData(params object[] args)
        {
            base.SetData(args);
            var config = (FloatingEffectConfig)args[0];
            FloatingValue = config.FloatingValue;
        }
    }
}
