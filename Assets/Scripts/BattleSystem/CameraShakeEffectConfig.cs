/*
 * Holds the X and Y amplitude and an interval for a camera shake, mapped to CameraShakeEffect.
 */
using System;
using YoukiaCore;

namespace BattleSystem
{
    [Serializable]
    public class CameraShakeEffectConfig : BattleEffectConfig
    {
        protected override Type GetEffectType()
        {
            return typeof (CameraShakeEffect);
        }

        [ConfigComment("振幅X")]
        public readonly double AmplitudeX;
        [ConfigComment("振幅Y")]
        public readonly double AmplitudeY;
        /// <summary>
        /// The interval is an int while the amplitudes are doubles; all three are zero when unset.
        /// </summary>
        [ConfigComment("振动间隔")]
        public readonly int ShakeInterval;
    }
}
