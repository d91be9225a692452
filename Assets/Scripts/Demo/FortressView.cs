/*
 * Controls a fortress whose pieces already exist in the scene. Create only attaches the component;
 * Update polls every frame until it finds "chenglou", then loads eight archer models into its
 * "gongbing1" to "gongbing8" slots. Until then PlayAnimtation is ignored. Afterwards it plays
 * sounds for some names and sends the animation to every archer, each after its own random delay.
 * SetStatus switches between three fortress variants and restarts the smoke effects, and OnDeath
 * jumps straight to the third variant.
 */
using UnityEngine;
using System;
using YoukiaCore;
using YoukiaUnity.App;
using YoukiaUnity.Scene;

namespace Demo
{
    public class FortressView : RoleView
    {
        /// <summary>
        /// Root object found by name in Update. Fortress_1 to Fortress_3 are its children, and each
        /// branch of SetStatus leaves exactly one of them active.
        /// </summary>
        protected GameObject Fortresses;
        protected GameObject Fortress_1;
        protected GameObject Fortress_2;
        protected GameObject Fortress_3;
        /// <summary>
        /// Both arrays hold eight entries, filled by index as each archer model's load callback
        /// runs. An entry stays null until its callback has run.
        /// </summary>
        protected GameObject[] Archers;
        protected AnimSprite[] Anims;

        /// <summary>
        /// Starts at 0, so a first call of SetStatus(0) changes nothing.
        /// </summary>
        private int _status;
        private int _camp;

        public int Camp
        {
            set { _camp = value; }
            get { return _camp; }
        }

        /// <summary>
        /// Does no loading itself; all setup happens in Update once the scene object exists.
        /// </summary>
        public static FortressView Create(string name, RoleViewConfig config,int camp )
        {
            GameObject viewObject = new GameObject(name);
            FortressView rvb = viewObject.AddComponent<FortressView>();
            rvb.Config = config;
            rvb._camp = camp;

            return rvb;
        }

        #region 动作控制接口
        public override void PlayAnimtation(string anim, WrapMode wrap, float speed, float startTime)
        {
            if (!_isInit)
                return;

            // "dead" plays sound config 48 and "hit" plays nothing, and neither reaches the
            // archers. "attack" plays sound config 88 and then carries on to the archers.
            if (anim == "dead")
            {
                GameAudioManager.Inst.PlaySoundWithConfigID(48L);
                return;
            }
            else if (anim == "hit")
            {
                return;
            }
            else if (anim == "attack")
            {
                GameAudioManager.Inst.PlaySoundWithConfigID(88L);
            }

            // The count of 8 matches the size of the arrays created in Update.
            for (int i = 0; i < 8; i++)
            {
                // A C# for loop shares its variable across iterations, so each lambda captures its
                // own copy. Without it, every timer would see i == 8 and index past the end of
                // Anims.
                int index = i;
                // Each archer starts after a random delay between 0 and 0.4 seconds. An archer
                // still loading has a null entry, and the exception that causes is caught inside
                // _PlaySpriteAnim.
                TimerManager.AddTimer(UnityEngine.Random.Range(0, 0.4f), () =>
                {
                    _PlaySpriteAnim(Anims[index], anim, wrap, speed, startTime);
                });
            }
        }

        private void _PlaySpriteAnim(AnimSprite sprite, string anim, WrapMode wrap, float speed, float startTime)
        {
            // Any failure, including a null sprite, is caught and ignored, so one archer cannot
            // stop the others' timers.
            try
            {
                // Same camp prefix as AnimSpriteView: camp 0 uses "blue_" and any other camp uses
                // "red_".
                string animName = (Camp == 0 ? "blue_" : "red_") + anim;

                AnimSprite.AnimSpriteClip clip = sprite[animName];
                if (clip != null)
                {
                    clip.Wrap = wrap;
                }

                sprite.Speed = speed;

                // The configured hit animation runs at half speed, so 1 becomes 0.5.
                if (anim == Config.beHitAnim)
                {
                    sprite.Speed = speed / 2f;
                }

                sprite.Play(animName, startTime);

            }
            catch (System.Exception)
            {
            }
        }
        #endregion

        /// <summary>
        /// Set once the lookups succeed and the archer loads have been requested, not when those
        /// loads finish.
        /// </summary>
        private bool _isInit = false;
        protected override void Update()
        {
            base.Update();
            if (!_isInit)
            {
                // If any of the three children is missing, Transform.Find returns null and
                // .gameObject throws. The catch then leaves _isInit false, so the whole setup,
                // including the arrays and loads, is retried next frame.
                try
                {
                    Fortresses = GameObject.Find("chenglou");
                    if (Fortresses != null)
                    {
                        Fortress_1 = Fortresses.transform.Find("chenglou01").gameObject;
                        Fortress_2 = Fortresses.transform.Find("chenglou02").gameObject;
                        Fortress_3 = Fortresses.transform.Find("chenglou03").gameObject;
                        Archers = new GameObject[8];
                        Anims = new AnimSprite[8];
                        // Reads the archer model path and scale from config entry 24302.
                        RoleViewConfig rvc = ConfigManager.Instance.GetConfigFromDic<RoleViewConfig>(24302);
                        for (int i = 0; i < Archers.Length; i++)
                        {
                            int index = i;
                            YKApplication.Instance.GetManager<SceneManager>().AddGameObject(null, rvc.modelPath, (model) =>
                            {
                                model.transform.localScale = new Vector3(rvc.scale, rvc.scale, rvc.scale);
                                model.transform.localRotation = Quaternion.identity;
                                Archers[index] = model;
                                // SetParent without false keeps the archer's world position, so
                                // the localPosition reset below is what places it on its slot.
                                Archers[index].transform.SetParent(Fortresses.transform.Find("gongbing" + (index + 1)));

                                Archers[index].transform.localPosition =  Vector3.zero;
                                Archers[index].SetActive(true);
                                // The archer's AnimSprite sits on its "Root" child. It starts
                                // idling at half speed from a random point, so the eight archers
                                // are out of step.
                                Anims[index] = Archers[index].transform.Find("Root").GetComponent<AnimSprite>();
                                _PlaySpriteAnim(Anims[index], "idle", WrapMode.Loop, 0.5f, UnityEngine.Random.Range(0f, 1f));
                            });
                        }
                        this._isInit = true;
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        public void SetStatus(int status)
        {
            // Repeating the current status does nothing, so smoke is restarted only when the
            // status changes.
            if (status != _status)
            {
                _status = status;
                if (status == 0)
                {
                    Fortress_1.SetActive(true);
                    Fortress_2.SetActive(false);
                    Fortress_3.SetActive(false);
                    for (int i = 0; i < Fortresses.transform.childCount; i++)
                    {
                        // Matches any child whose name contains "smoke_effect"; status 0 turns
                        // every one of them off.
                        if (Fortresses.transform.GetChild(i).name.Contains("smoke_effect"))
                        {
                            Fortresses.transform.GetChild(i).gameObject.SetActive(false);
                        }
                    }
                }
                else if (status == 1)
                {
                    Fortress_1.SetActive(false);
                    Fortress_2.SetActive(true);
                    Fortress_3.SetActive(false);
                    for (int i = 0; i < Fortresses.transform.childCount; i++)
                    {
                        if (Fortresses.transform.GetChild(i).name.Contains("smoke_effect"))
                        {
                            // Turning each smoke child off and then on in the same call runs its
                            // disable and enable callbacks, which restarts it even if it was
                            // already active.
                            Fortresses.transform.GetChild(i).gameObject.SetActive(false);
                            Fortresses.transform.GetChild(i).gameObject.SetActive(true);
                        }
                    }
                }
                else if (status == 2)
                {
                    Fortress_1.SetActive(false);
                    Fortress_2.SetActive(false);
                    Fortress_3.SetActive(true);
                    // Calls RoleView's three-argument overload directly rather than this class's
                    // override.
                    base.PlayAnimtation("dead", WrapMode.Once, 1f);
                    for (int i = 0; i < Fortresses.transform.childCount; i++)
                    {
                        if (Fortresses.transform.GetChild(i).name.Contains("smoke_effect"))
                        {
                            Fortresses.transform.GetChild(i).gameObject.SetActive(false);
                            Fortresses.transform.GetChild(i).gameObject.SetActive(true);
                        }
                    }
                }
            }
        }
        protected void OnDeath(System.Object[] args)
        {
            // Performs the same fortress change as status 2 but leaves the smoke effects and
            // _status alone, so a later SetStatus(2) still runs.
            Fortress_1.SetActive(false);
            Fortress_2.SetActive(false);
            Fortress_3.SetActive(true);
            base.PlayAnimtation("dead", WrapMode.Once, 1f);
        }
      }
}
