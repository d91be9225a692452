using UnityEngine;
using UnityEngine.UI;

namespace YoukiaUnity.GUI.AorUI.Components
{
    /// <summary>A progress bar: Bar is filled by LoadedBytes out of TotalBytes (100 unless set: a percentage).</summary>
    public class ProgressBarHandler : MonoBehaviour
    {
        public Image Bar;
        private float _total = 100f;
        private float _loaded;

        public float TotalBytes
        {
            set
            {
                _total = value;
                Refresh();
            }
        }

        public float LoadedBytes
        {
            set
            {
                _loaded = value;
                Refresh();
            }
        }

        private void Refresh()
        {
            Bar.fillAmount = _total > 0 ? Mathf.Clamp01(_loaded / _total) : 0f;
        }
    }
}
