/*
 * Plays one looping music source and one effect source per clip path, all AudioSource components
 * added on demand to this GameObject. Clips load through ResourcesManager.CacheObject, and each
 * play step runs in the load callback, which may come later. Update moves the music volume by
 * _fadeSpeed each second, clamped between 0 and MusicVolume, and stops the music when a fade-out
 * ends. AudioVolume covers the cached effect sources and the external sources registered here.
 */
using System.Collections.Generic;
using FrameWork;
using UnityEngine;
using YoukiaCore;
using YoukiaUnity.App;
using YoukiaUnity.Resource;

namespace YoukiaUnity.Audio
{
    /// <summary>
    /// 声音管理器：一个背景音乐声源，音效按路径各一个声源；音量作用于自己的声源与登记进来的外部声源
    /// </summary>
    public class AudioManager : MonoBehaviour
    {
        /// <summary>
        /// Created on first use through Music. Update reads this field directly, so it never
        /// creates a source.
        /// </summary>
        AudioSource _music;
        string _musicPath;
        float _musicVolume = 1;
        float _audioVolume = 1;
        float _fadeSpeed;     // 音乐淡入(>0)淡出(<0)每秒的音量变化
        bool _fadeUnscaled;   // 淡出不受TimeScale影响
        /// <summary>
        /// Because there is one source per path, replaying a path restarts that source, while
        /// different paths play side by side. An entry may hold a destroyed source, and lookups
        /// treat that as missing.
        /// </summary>
        readonly Dictionary<string, AudioSource> _sounds = new Dictionary<string, AudioSource>();
        readonly List<AudioSource> _selfCtrl = new List<AudioSource>();

        AudioSource Music
        {
            get
            {
                if (_music == null)
                {
                    _music = gameObject.AddComponent<AudioSource>();
                    _music.loop = true;
                }
                return _music;
            }
        }

        public float MusicVolume
        {
            get { return _musicVolume; }
            set
            {
                _musicVolume = value;
                // Setting this mid-fade puts the volume at the new value and moves the fade
                // ceiling. A fade-in then ends on the next Update.
                Music.volume = value;
            }
        }

        public float AudioVolume
        {
            get { return _audioVolume; }
            set
            {
                _audioVolume = value;
                foreach (AudioSource source in _sounds.Values)
                {
                    source.volume = value;
                }
                foreach (AudioSource source in _selfCtrl)
                {
                    source.volume = value;
                }
            }
        }

        void LoadClip(string path, CallBack<AudioClip> callBack)
        {
            YKApplication.Instance.GetManager<ResourcesManager>().CacheObject(path, typeof(AudioClip), obj =>
            {
                FResourceRef resRef = obj as FResourceRef;
                // The callback gets null when the loaded object is not an FResourceRef or its
                // Asset is not an AudioClip.
                callBack(resRef == null ? null : resRef.Asset as AudioClip);
            });
        }

        /// <summary>
        /// 只加载背景音乐，不播放
        /// </summary>
        public void JustLoadMusic(string path)
        {
            LoadClip(path, clip =>
            {
                // _musicPath changes only when the load completes, so GetCurrentMusicPath reports
                // the old path until then.
                _musicPath = path;
                Music.clip = clip;
            });
        }

        public void PlayMusic(string path)
        {
            // The fade is cleared first so that an earlier fade-out cannot stop the new music.
            _fadeSpeed = 0;
            LoadClip(path, clip =>
            {
                _musicPath = path;
                Music.clip = clip;
                // PlayfadeinMusic sets _fadeSpeed after this call returns. If the load finishes
                // later, this sees the fade-in and starts at 0. If it finishes at once, full
                // volume is set here and PlayfadeinMusic sets 0 right after.
                Music.volume = _fadeSpeed > 0 ? 0 : _musicVolume;
                if (clip != null)
                {
                    Music.Play();
                }
            });
        }

        /// <summary>
        /// 从静音开始播放，在fadeTime秒内淡入
        /// </summary>
        public void PlayfadeinMusic(string path, float fadeTime)
        {
            PlayMusic(path);
            Music.volume = 0;
            // With a music volume of 0.8 and fadeTime 2, the speed is 0.4 per second. A fadeTime
            // of 0 or less gives no fade and full volume.
            _fadeSpeed = fadeTime > 0 ? _musicVolume / fadeTime : 0;
            if (_fadeSpeed == 0)
            {
                Music.volume = _musicVolume;
            }
        }

        public void StopMusic()
        {
            _fadeSpeed = 0;
            // The clip and _musicPath stay, and the volume is left where it was.
            Music.Stop();
        }

        /// <summary>
        /// 在fadeTime秒内淡出后停止
        /// </summary>
        public void FadeOutlMusic(float fadeTime)
        {
            _fadeUnscaled = false;
            if (fadeTime <= 0)
            {
                StopMusic();
                return;
            }
            // The speed comes from the full music volume, not the current one. With volume 1 and
            // fadeTime 2 it is -0.5 per second, so music at 0.5 reaches 0 after one second.
            _fadeSpeed = -_musicVolume / fadeTime;
        }

        /// <summary>
        /// 按真实时间（不受TimeScale影响）在fadeTime秒内淡出后停止
        /// </summary>
        public void FadeOutlMusicByFixDelta(float fadeTime)
        {
            FadeOutlMusic(fadeTime);
            // This must follow FadeOutlMusic, which clears the flag. _fadeUnscaled is set only by
            // the fade-out calls, so a later fade-in uses the same kind of time.
            _fadeUnscaled = true;
        }

        public string GetCurrentMusicPath()
        {
            return _musicPath;
        }

        void Update()
        {
            if (_fadeSpeed == 0 || _music == null)
            {
                return;
            }
            // At a fade-in speed of 0.4 and a deltaTime of 0.5, the volume rises by 0.2 in that
            // frame.
            float volume = Mathf.Clamp(_music.volume + _fadeSpeed * (_fadeUnscaled ? Time.unscaledDeltaTime : Time.deltaTime), 0, _musicVolume);
            _music.volume = volume;
            if (_fadeSpeed < 0 && volume <= 0)
            {
                // StopMusic zeroes _fadeSpeed and leaves the volume at 0 until the next PlayMusic
                // callback sets it.
                StopMusic();
            }
            else if (_fadeSpeed > 0 && volume >= _musicVolume)
            {
                _fadeSpeed = 0;
            }
        }

        AudioSource GetSoundSource(string path)
        {
            AudioSource source;
            // The null check also catches a source destroyed elsewhere, which a new source then
            // replaces under the same path.
            if (!_sounds.TryGetValue(path, out source) || source == null)
            {
                source = gameObject.AddComponent<AudioSource>();
                source.volume = _audioVolume;
                _sounds[path] = source;
            }
            return source;
        }

        public void PlaySound(string path, CallBack<AudioClip> callBack = null)
        {
            PlaySound(path, false, callBack);
        }

        void PlaySound(string path, bool loop, CallBack<AudioClip> callBack)
        {
            // A null or empty path loads nothing and never calls callBack.
            if (string.IsNullOrEmpty(path))
            {
                return;
            }
            LoadClip(path, clip =>
            {
                if (clip != null)
                {
                    AudioSource source = GetSoundSource(path);
                    source.clip = clip;
                    // loop is set on every play, so a path first played looping and then played
                    // once plays once.
                    source.loop = loop;
                    source.Play();
                }
                // callBack runs even when the clip is null, so the caller learns that nothing
                // played.
                if (callBack != null)
                {
                    callBack(clip);
                }
            });
        }

        public void PlayLoopSound(string path)
        {
            PlaySound(path, true, null);
        }

        public void StopSound(string path)
        {
            AudioSource source;
            if (path != null && _sounds.TryGetValue(path, out source) && source != null)
            {
                source.Stop();
            }
        }

        public void StopLoopSound(string path)
        {
            StopSound(path);
        }

        /// <summary>
        /// 停止并丢弃循环音效的声源
        /// </summary>
        public void DiscardLoopSound(string path)
        {
            AudioSource source;
            if (path != null && _sounds.TryGetValue(path, out source))
            {
                // The entry is removed even when its source was already destroyed.
                _sounds.Remove(path);
                if (source != null)
                {
                    Destroy(source);
                }
            }
        }

        public void StopAllSound()
        {
            // This and the pause and resume methods touch only the cached effect sources, not the
            // music or the registered external sources.
            foreach (AudioSource source in _sounds.Values)
            {
                if (source != null)
                {
                    source.Stop();
                }
            }
        }

        public void PauseAllSound()
        {
            foreach (AudioSource source in _sounds.Values)
            {
                if (source != null)
                {
                    source.Pause();
                }
            }
        }

        public void PlayAllSound()
        {
            foreach (AudioSource source in _sounds.Values)
            {
                if (source != null)
                {
                    source.UnPause();
                }
            }
        }

        /// <summary>
        /// 停止并销毁所有音效声源
        /// </summary>
        public void ClearAllSound()
        {
            foreach (AudioSource source in _sounds.Values)
            {
                if (source != null)
                {
                    Destroy(source);
                }
            }
            _sounds.Clear();
        }

        /// <summary>
        /// 销毁不在播放的音效声源
        /// </summary>
        public void ClearSoundSourceCache()
        {
            // Iterates over a copy of the keys because a Dictionary cannot be changed while it is
            // being enumerated.
            foreach (string path in new List<string>(_sounds.Keys))
            {
                AudioSource source = _sounds[path];
                if (source == null || !source.isPlaying)
                {
                    _sounds.Remove(path);
                    if (source != null)
                    {
                        Destroy(source);
                    }
                }
            }
        }

        /// <summary>
        /// 外部声源登记后跟随音效音量
        /// </summary>
        public void AddToSelfCrlAudioSource(AudioSource source)
        {
            // The current effect volume is applied at once, and a source that is already
            // registered is ignored.
            if (!_selfCtrl.Contains(source))
            {
                source.volume = _audioVolume;
                _selfCtrl.Add(source);
            }
        }

        public void RemoveFromSelfCrlAudioSource(AudioSource source)
        {
            // The source keeps whatever volume it last had.
            _selfCtrl.Remove(source);
        }
    }
}
