using UnityEngine;

namespace YoukiaCore.Battle
{
    /// <summary>An effect that removes itself after SurvivalTime seconds.</summary>
    public class EffectDescript : MonoBehaviour
    {
        public float SurvivalTime;

        private float _elapsed;

        private void Update()
        {
            _elapsed += Time.deltaTime;
            if (_elapsed >= SurvivalTime)
                Destroy(gameObject);
        }
    }
}
