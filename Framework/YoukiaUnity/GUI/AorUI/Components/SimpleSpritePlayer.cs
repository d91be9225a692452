using System.Collections.Generic;
using UnityEngine;

namespace YoukiaUnity.GUI.AorUI.Components
{
    /// <summary>
    /// Plays a frame animation on the SpriteRenderer beside it. The frames of an animation are the Sprites whose names
    /// start with the animation's name, in their order; FPS of them a second. At the end ClipWrapMode decides: Loop
    /// starts again, PingPong turns back, any other mode stays on the last frame. Setting AnimName plays it.
    /// </summary>
    public class SimpleSpritePlayer : MonoBehaviour
    {
        public Sprite[] Sprites;
        public float FPS = 10f;
        public WrapMode ClipWrapMode = WrapMode.Loop;

        private readonly List<Sprite> _frames = new List<Sprite>();
        private float _time;
        private bool _ignoreTimeScale;

        public string AnimName
        {
            set { Play(value, ClipWrapMode, false); }
        }

        public void Play(string animName, WrapMode wrapMode, bool ignoreTimeScale)
        {
            ClipWrapMode = wrapMode;
            _ignoreTimeScale = ignoreTimeScale;
            _time = 0;
            _frames.Clear();
            foreach (Sprite sprite in Sprites)
            {
                if (sprite.name.StartsWith(animName))
                {
                    _frames.Add(sprite);
                }
            }
            ShowFrame();
        }

        private void Update()
        {
            if (_frames.Count > 0)
            {
                _time += _ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
                ShowFrame();
            }
        }

        private void ShowFrame()
        {
            if (_frames.Count == 0)
            {
                return;
            }
            int n = _frames.Count;
            int frame = (int)(_time * FPS);
            if (ClipWrapMode == WrapMode.Loop)
            {
                frame %= n;
            }
            else if (ClipWrapMode == WrapMode.PingPong)
            {
                frame %= 2 * n - 1 > 0 ? 2 * n - 1 : 1;
                frame = frame < n ? frame : 2 * n - 2 - frame;
            }
            else
            {
                frame = Mathf.Min(frame, n - 1);
            }
            GetComponent<SpriteRenderer>().sprite = _frames[frame];
        }
    }
}
