/*
 * Base component linking a clip to the game, whose virtual hooks subclasses override to cast
 * actors, load views, play audio and react to clip start and end. ClipEnd calls OnClipEnd and then
 * the callback set with SetFinishCallBack. OnDestroy clears that callback.
 */
using System;
using UnityEngine;
using YoukiaUnity.View;

namespace YoukiaUnity.CinemaSystem
{
    /// <summary>Binds a clip to the game: casts its characters and hears when it plays and ends.</summary>
    public class BaseCineamBridge : MonoBehaviour
    {
        private Action _finishCallBack;

        /// <summary>
        /// Only one callback is held, and a later call replaces it.
        /// </summary>
        public void SetFinishCallBack(Action finishCallBack)
        {
            _finishCallBack = finishCallBack;
        }

        public virtual void InitActor(CinemaCharacter actor)
        {
        }

        public virtual ObjectView LoadPlayer(string playerID)
        {
            return null;
        }

        public virtual void OnClipPlay()
        {
        }

        public virtual void OnClipEnd()
        {
        }

        public virtual void PlayAudioClip(string id)
        {
        }

        /// <summary>
        /// The subclass's OnClipEnd runs before the registered finish callback.
        /// </summary>
        internal void ClipEnd()
        {
            OnClipEnd();
            if (_finishCallBack != null)
                _finishCallBack();
        }

        protected virtual void OnUpdate()
        {
        }

        /// <summary>
        /// An override that does not call the base method skips OnUpdate.
        /// </summary>
        protected virtual void Update()
        {
            OnUpdate();
        }

        protected virtual void OnDestroy()
        {
            // After destruction, ClipEnd no longer calls the finish callback.
            _finishCallBack = null;
        }
    }
}
