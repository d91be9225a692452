/*
 * Battle effect carrying camera-shake settings: after the base fields, SetData replaces the
 * default unit amplitude with the config's X/Y amplitudes and copies the shake interval.
 */
using YoukiaCore;

namespace BattleSystem
{
    public class CameraShakeEffect : BattleEffect
    {
        public YKVector2d Amplitude = YKVector2d.One;
        public int ShakeInterval;

        public override void SetData(params object[] args)
        {
            base.SetData(args);
            CameraShakeEffectConfig config = (CameraShakeEffectConfig)args[0];
            Amplitude = new YKVector2d(config.AmplitudeX, config.AmplitudeY);
            ShakeInterval = config.ShakeInterval;
        }
    }
}
