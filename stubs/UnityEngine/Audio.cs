// Stand-in for Unity: audio clips and sources as plain state (no sound is played).
namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        public float length { get; internal set; }
    }

    public enum AudioRolloffMode
    {
        Logarithmic,
        Linear,
        Custom
    }

    public sealed class AudioSource : Behaviour
    {
        float m_StartTime;
        bool m_Playing;
        float m_PausedAt = -1f;

        public AudioClip clip { get; set; }
        public bool mute { get; set; }
        public bool loop { get; set; }
        public float volume { get; set; } = 1f;
        public AudioRolloffMode rolloffMode { get; set; }

        /// <summary>Playing from Play until the clip's length has passed (for ever when looping), not while paused.</summary>
        public bool isPlaying
        {
            get { return m_Playing && m_PausedAt < 0f && clip != null && (loop || Time.unscaledTime - m_StartTime < clip.length); }
        }

        public void Play()
        {
            m_Playing = true;
            m_PausedAt = -1f;
            m_StartTime = Time.unscaledTime;
        }

        public void Pause()
        {
            if (m_Playing && m_PausedAt < 0f)
            {
                m_PausedAt = Time.unscaledTime;
            }
        }

        public void UnPause()
        {
            if (m_PausedAt >= 0f)
            {
                m_StartTime += Time.unscaledTime - m_PausedAt;
                m_PausedAt = -1f;
            }
        }

        public void Stop()
        {
            m_Playing = false;
            m_PausedAt = -1f;
        }
    }
}
