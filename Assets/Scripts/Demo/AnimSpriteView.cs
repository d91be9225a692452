/*
 * Drives a sprite-animated unit. Create builds an empty view object and loads its model
 * asynchronously; once the model arrives, it finds the AnimSprite and replays any animation
 * requested in the meantime. PlayAnimtation records each request in the _current fields before
 * anything else, so calls made before loading are kept. Clip names are prefixed by camp. OnPause
 * and OnPlay swap the current request for an idle parade and back again through the _pre fields.
 */
using UnityEngine;
using YoukiaCore;
using YoukiaUnity.App;
using YoukiaUnity.Scene;
using DG.Tweening;

namespace Demo
{ 
    public class AnimSpriteView : RoleView
    {
        /// <summary>
        /// Null until the model's load callback assigns it. While it is null, PlayAnimtation only
        /// records requests, and Fade, SetFade and SetVisible read it directly.
        /// </summary>
        private AnimSprite _anim;

        /// <summary>
        /// Last requested animation, wrap mode, start time and speed. The load callback in Create
        /// replays them, and OnPause copies them into the _pre fields.
        /// </summary>
        private string _currentAnimtation;
        private WrapMode _currentWrapMode;
        private float _currentStartTime;
        private float _currentSpeed;
        private int _camp;

        public int Camp
        {
            set { _camp = value; }
            get { return _camp; }
        }

        /// <summary>
        /// Request saved by OnPause and replayed by OnPlay; a null name means nothing is waiting.
        /// </summary>
        private string _preAnimtation;

        private WrapMode _preWrapMode;
        private float _preStartTime;
        private float _preSpeed;

        public static AnimSpriteView Create(string name, RoleViewConfig roleCfg, int camp, CallBack finishCallBack = null)
        {
            GameObject viewObject = new GameObject(name);
            viewObject.transform.position = new Vector3(0, -99999, 0);
            AnimSpriteView gmv = viewObject.AddComponent<AnimSpriteView>();
            gmv.Config = roleCfg;
            gmv._camp = camp;

            YKApplication.Instance.GetManager<SceneManager>().AddGameObject(null, roleCfg.modelPath, (model)=>{

                model.transform.localScale = new Vector3(roleCfg.scale, roleCfg.scale, roleCfg.scale);
                model.transform.localRotation = Quaternion.identity;
                model.transform.localPosition =  Vector3.zero;
                               
                model.name = "root";

                // A destroyed view compares equal to null in Unity, so the loaded model is
                // discarded and finishCallBack is not called.
                if (gmv == null)
                {
                    Destroy(model);
                    return;
                }
                    
                // Passing false keeps the zero local position, identity rotation and config scale
                // set above, now relative to the view.
                model.transform.SetParent(gmv.transform, false);

                gmv._anim = gmv.gameObject.GetComponentInChildren<AnimSprite>();
                // Replays a request that was made while the model was still loading.
                if (!string.IsNullOrEmpty(gmv._currentAnimtation))
                {
                    gmv.PlayAnimtation(gmv.CurrentAnimtation, gmv._currentWrapMode, gmv._currentSpeed,
                        gmv._currentStartTime);
                }

                if (finishCallBack != null)
                    finishCallBack();
               

            });

            return gmv;
            

        }

        public override string CurrentAnimtation
        {
            get
            { 
                return _currentAnimtation;
            }
        }

        #region 动作控制接口
        public override void PlayAnimtation(string anim, WrapMode wrap, float speed, float startTime)
        {
            _currentAnimtation = anim;
            _currentStartTime = startTime;
            _currentWrapMode = wrap;
            _currentSpeed = speed;

            if (_anim == null)
                return;

            // Any exception during clip lookup or playback is caught and ignored, and the request
            // stays stored in the _current fields.
            try
            {
                // Camp 0 selects the "blue_" clip set and any other camp selects "red_". For
                // example, camp 1 with "attack" plays "red_attack".
                string animName = (Camp == 0 ? "blue_" : "red_") + anim;

                AnimSprite.AnimSpriteClip clip = _anim[animName];
                if (clip != null)
                {
                    clip.Wrap = wrap;
                }
                
                _anim.Speed = speed;

                // The hit animation runs at half the requested speed, so a speed of 1 becomes 0.5.
                if (anim == Config.beHitAnim)
                {
                    _anim.Speed = speed/2f;
                }

                _anim.Play(animName, startTime);

            }
            catch (System.Exception)
            {
            }
        }

        public override void Fade(bool isFadeIn, float time)
        {
            // Tweens with DOTween from the current colour to the same RGB with alpha 1 (fade in)
            // or 0 (fade out) over time seconds. The target RGB is taken when the call is made,
            // and the getter and setter lambdas read and write _anim.Color on every step.
            if (isFadeIn)
            {
                DOTween.To(() => { return _anim.Color; }, (color) => { _anim.Color = color; }, new Color(_anim.Color.r, _anim.Color.g, _anim.Color.b, 1), time);
            }
            else
            {
                DOTween.To(() => { return _anim.Color; }, (color) => { _anim.Color = color; }, new Color(_anim.Color.r, _anim.Color.g, _anim.Color.b, 0), time);
            }
        }

        /// <summary>
        /// Toggles only the AnimSprite component's enabled flag; the GameObject itself stays
        /// active.
        /// </summary>
        public override void SetVisible(bool b)
        {
            _anim.enabled = b;
        }

        public override void OnParade()
        {
            // Idle loop at half speed. Each call picks a start time in [0, 1], so units that
            // parade together are not in step.
            PlayAnimtation("idle", WrapMode.Loop, 0.5f, Random.Range(0f, 1f));
        }

        /// <summary>
        /// 设置角色透明度，使角色可见或不可见
        /// </summary>
        /// <param name="isFadeIn">
        /// 是否淡入
        /// </param>
        public void SetFade(bool isFadeIn)
        {
            // Sets alpha immediately with no tween and keeps the current RGB.
            if (isFadeIn)
            {
                _anim.Color = new Color(_anim.Color.r, _anim.Color.g, _anim.Color.b, 1);
            }
            else
            {
                _anim.Color = new Color(_anim.Color.r, _anim.Color.g, _anim.Color.b, 0);
            }
        }

        #endregion

        #region 暂停与播放
        public override void OnPause()
        {
            // A dead unit keeps its pose: pausing neither saves it nor replaces it with idle.
            if (_currentAnimtation == "dead")
                return;

            // This must run before OnParade, which overwrites the _current fields with the idle
            // request. A second OnPause before OnPlay saves that idle request in place of the
            // earlier one.
            _preAnimtation = _currentAnimtation;
            _preWrapMode = _currentWrapMode;
            _preStartTime = _currentStartTime;
            _preSpeed = _currentSpeed;

            OnParade();
        }

        public override void OnPlay()
        {
            if (_currentAnimtation == "dead")
                return;
            // Clearing the name afterwards makes a repeated OnPlay do nothing.
            if (_preAnimtation != null)
            {
                PlayAnimtation(_preAnimtation, _preWrapMode, _preSpeed, _preStartTime);
                _preAnimtation = null;
            }
        }
        #endregion
    }
}
