using System;
using UnityEngine;

namespace YoukiaCore.Battle
{
    /// <summary>Lets a lasting effect die away: its particles stop emitting and, FadeTime seconds later, the callback runs.</summary>
    public class EffectFadeOut : MonoBehaviour
    {
        public float FadeTime = 1f;

        public void PlayFadeOut(Action onFinish)
        {
            foreach (ParticleSystem ps in GetComponentsInChildren<ParticleSystem>())
                ps.Stop();
            TimerManager.AddTimer(FadeTime, onFinish, true);
        }
    }
}
