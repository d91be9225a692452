/*
 * Builds a mounted chief. Create loads the rider model; when a mount config is given, it also
 * loads the mount, renames it "ma" and seats the rider under the mount's "zuodian" child. After
 * seating, it attaches a "skill" clip to the mount. For duel-capable roles it also loads sixteen
 * more clips and calls finishCallBack only after the last of them arrives. PlayAnimtation drives
 * the rider through ModelView and repeats each request on the mount under a mapped name, and every
 * loaded clip resource is held in rRefs until the view is destroyed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BattleSystem;
using FrameWork;
using DG.Tweening;
using UnityEngine;
using YoukiaCore;
using YoukiaUnity.App;
using YoukiaUnity.Graphics;
using YoukiaUnity.Resource;
using YoukiaUnity.Scene;

namespace Demo
{
    /// <summary>
    /// 主角实体对象
    /// </summary>
    public class ModelChiefView : ModelView
    {
        /// <summary>
        /// Stays null when there is no mount config, or until the mount loads; in that case
        /// PlayAnimtation drives only the rider.
        /// </summary>
        private Animation _mountsAnim;

        public Animation MountsAnim
        {
            get { return _mountsAnim; }
        }

        /// <summary>
        /// Selects the mount's attack clip in _AnimMapping: 1 gives "attack02" and any other value
        /// gives "attack01".
        /// </summary>
        public int ChiefType;

        /// <summary>
        /// Resources whose clips were added to the rider or the mount. Load callbacks append to it,
        /// Awake creates it and OnDestroy drops it.
        /// </summary>
        private List<FResourceRef> rRefs;

        public static ModelChiefView Create(string name, RoleViewConfig roleCfg, MountViewConfig mountCfg,
            CallBack finishCallBack = null)
        {
            GameObject viewObject = new GameObject(name);
            viewObject.transform.position = new Vector3(0, -99999, 0);
            ModelChiefView rvb = viewObject.AddComponent<ModelChiefView>();
            rvb.Config = roleCfg;

            YKApplication.Instance.GetManager<SceneManager>().AddGameObject(null, roleCfg.modelPath, (model) =>
            {
                model.transform.localScale = new Vector3(roleCfg.scale, roleCfg.scale, roleCfg.scale);
                model.transform.localRotation = Quaternion.identity;
                model.transform.localPosition = Vector3.zero;
                model.name = "root";

                // A destroyed view compares equal to null, so the model is discarded and
                // finishCallBack never runs.
                if (rvb == null)
                {
                    Destroy(model);
                    return;
                }

                model.transform.SetParent(rvb.transform, false);
                // The rider's own Animation, not one in its children, becomes the clip player that
                // ModelView.PlayAnimtation uses.
                rvb.dnt = model.gameObject.GetComponent<Animation>();
                if (mountCfg != null)
                {
                    string mountsModelPath = mountCfg.modelPath;
                    YKApplication.Instance.GetManager<SceneManager>().AddGameObject(null, mountsModelPath, mounts =>
                    {
                        // Looked up first so the rider can be moved onto this seat. The "ma" name
                        // and the rider's "root" name are what AddDuelClip's Find paths rely on.
                        Transform root = mounts.transform.Find("zuodian");
                        mounts.name = "ma";
                        if (rvb == null)
                        {
                            Destroy(mounts);
                            return;
                        }

                        mounts.transform.SetParent(rvb.transform, false);
                        // Reparenting under the seat replaces the config scale set earlier with
                        // Vector3.one and zeroes the rider's local position and rotation.
                        model.transform.SetParent(root, false);
                        model.transform.localPosition = Vector3.zero;
                        model.transform.localRotation = Quaternion.identity;
                        model.transform.localScale = Vector3.one;
                        rvb._mountsAnim = mounts.GetComponent<Animation>();
                        // This load is not counted toward finishCallBack, which may run before the
                        // skill clip exists.
                        rvb.AddMountSkillClip(roleCfg, rvb._mountsAnim);

                        //动画短调相关动作
                        if (ConfigManager.Instance.GetConfigFromDic<BattleRoleConfig>(roleCfg.id).IsCanDuel)
                        {
                            // AddDuelClip returns without calling back when IsCanDuel is false, so
                            // the non-duel case calls finishCallBack directly in the else branch.
                            rvb.AddDuelClip(() =>
                            {
                                if (finishCallBack != null)
                                    finishCallBack();
                            });
                        }
                        else
                        {
                            if (finishCallBack != null)
                                finishCallBack();
                        }
                    });
                }
                else
                {
                    // Without a mount, the view is reported ready as soon as the rider is
                    // parented.
                    if (finishCallBack != null)
                        finishCallBack();
                }
            });

            return rvb;
        }

        protected override void Awake()
        {
            base.Awake();
            // Created here so that load callbacks finishing after Awake have a list to append to.
            rRefs = new List<FResourceRef>();
        }

        #region 动态加载buff
        private void AddMountSkillClip(RoleViewConfig roleCfg, Animation mountsAnim)
        {
            // Takes the second segment after splitting on '$' and '/'. For example,
            // "Role$abc/model" gives "abc" and loads "Role/ma/fbx/abc_skill". A segment containing
            // "tywj" loads "Role/ma/fbx/tongyong_nan_wen_skill" instead.
            string path = roleCfg.modelPath.Split(new[] { '$', '/' })[1];
            string loadPath;
            if (path.Contains("tywj"))
            {
                path = "tongyong_nan_wen";
            }
            loadPath = "Role/ma/fbx/" + path + "_skill";
            Main.Inst.GetManager<ResourcesManager>().LoadObject(loadPath, (obj) =>
            {
                // Skips the clip if the load failed or the view was destroyed while loading. This
                // also keeps the callback away from rRefs after OnDestroy has cleared it.
                if (obj == null || this == null)
                    return;

                FResourceRef fBuff = obj as FResourceRef;
                AnimationClip animationClip = fBuff.Asset as AnimationClip;
                mountsAnim.AddClip(animationClip, "skill");
                rRefs.Add(fBuff);
            });
        }

        private void AddHouseAnimationClip(Animation anim, string name, Action callback)
        {
            // A clip already on the Animation is not loaded again, but the callback still runs so
            // AddDuelClip's counter advances.
            if (anim[name] != null)
            {
                Log.Warning("武将" + this.gameObject.name + "动作" + name + "重复加载，美术大哥请在预制体中清除！");
                if (callback != null)
                    callback();
                return;
            }
            Main.Inst.GetManager<ResourcesManager>().LoadObject("Role/ma/fbx/" + name, (obj) =>
            {
                // Returning here without calling back leaves AddDuelClip's counter short of 16, so
                // its final callback does not run.
                if (obj == null || this == null)
                    return;

                FResourceRef fBuff = obj as FResourceRef;
                AnimationClip animationClip = fBuff.Asset as AnimationClip;
                anim.AddClip(animationClip, name);
                rRefs.Add(fBuff);

                if (callback != null)
                {
                    callback();
                }
            }, true);
        }

        private void AddChiefAnimationClip(Animation anim, string name, Action callback)
        {
            if (anim[name] != null)
            {
                Log.Warning("武将" + this.gameObject.name + "动作" + name + "重复加载，美术大哥请在预制体中清除！");
                if (callback != null)
                    callback();
                return;
            }
            string loadPath;
            // Rider clips are loaded from beside the rider model. A "Role$..." path such as
            // "Role$abc$model" loads "Role/abc$fbx$dantiao_01", while a path such as
            // "Hero/abc/model" loads "Hero/abc/fbx/dantiao_01".
            if (Config.modelPath.Split(new[] { '$' })[0] == "Role")
            {
                string[] paths = Config.modelPath.Split(new[] { '$', '/' });
                loadPath = paths[0] + "/" + paths[1] + "$fbx$" + name;
            }
            else
            {
                loadPath = Config.modelPath.Split(new[] { '/' })[0] + "/" + Config.modelPath.Split(new[] { '/' })[1] + "/fbx/" + name;
            }
            Main.Inst.GetManager<ResourcesManager>().LoadObject(loadPath, (obj) =>
            {
                if (obj == null || this == null)
                    return;
                FResourceRef fBuff = obj as FResourceRef;
                AnimationClip animationClip = fBuff.Asset as AnimationClip;
                anim.AddClip(animationClip, name);
                rRefs.Add(fBuff);
                if (callback != null)
                {
                    callback();
                }
            }, true);
        }

        private void AddDuelClip(Action callback)
        {
            if (!ConfigManager.Instance.GetConfigFromDic<BattleRoleConfig>(Config.id).IsCanDuel)
                return;

            // Eight mount clips plus eight rider clips make 16. Loads may finish in any order, and
            // only the sixteenth success or skipped duplicate calls callback.
            int count = 0; // 为了控制执行顺序 需要等待16次资源加载完毕
            Action loadSuccess = () =>
            {
                count++;
                if (count == 16)
                {
                    if (callback != null)
                        callback();
                }
            };

            // Relies on Create having renamed the mount "ma" and named the rider "root" under its
            // "zuodian" seat.
            Animation horseAnimation = base.transform.Find("ma").GetComponent<Animation>();
            AddHouseAnimationClip(horseAnimation, "dantiao_01", loadSuccess);
            AddHouseAnimationClip(horseAnimation, "dantiao_02", loadSuccess);
            AddHouseAnimationClip(horseAnimation, "dantiao_03", loadSuccess);
            AddHouseAnimationClip(horseAnimation, "dantiao_04", loadSuccess);
            AddHouseAnimationClip(horseAnimation, "dantiao_hit", loadSuccess);
            AddHouseAnimationClip(horseAnimation, "dantiao_chongci", loadSuccess);
            AddHouseAnimationClip(horseAnimation, "dantiao_liangxiang", loadSuccess);
            AddHouseAnimationClip(horseAnimation, "dantiao_run", loadSuccess);


            Animation chiefAnimation = base.transform.Find("ma/zuodian/root").GetComponent<Animation>(); ;
            AddChiefAnimationClip(chiefAnimation, "dantiao_01", loadSuccess);
            AddChiefAnimationClip(chiefAnimation, "dantiao_02", loadSuccess);
            AddChiefAnimationClip(chiefAnimation, "dantiao_03", loadSuccess);
            AddChiefAnimationClip(chiefAnimation, "dantiao_04", loadSuccess);
            AddChiefAnimationClip(chiefAnimation, "dantiao_hit", loadSuccess);
            AddChiefAnimationClip(chiefAnimation, "dantiao_liangxiang", loadSuccess);
            AddChiefAnimationClip(chiefAnimation, "dantiao_chongci", loadSuccess);
            AddChiefAnimationClip(chiefAnimation, "dantiao_run", loadSuccess);
        }

        private void OnDestroy()
        {
            // Load callbacks that arrive later see this == null and return before touching the
            // list.
            rRefs = null;
        }
        #endregion

        public override void PlayAnimtation(string anim, WrapMode wrap, float speed, float startTime)
        {
            // ModelView plays the rider's clip first; the mount follows only once it has loaded.
            base.PlayAnimtation(anim, wrap, speed, startTime);

            if (MountsAnim != null)
            {
                try
                {

                    string mountsAnimName = _AnimMapping(anim, ChiefType);

                    AnimationState stat = MountsAnim[mountsAnimName];
                    // Running clips on the mount play 1.6 times the requested speed, so 0.5
                    // becomes 0.8.
                    if (anim == "run" || anim == "dantiao_run")
                    {
                        stat.speed = speed * 1.6f;
                    }
                    else
                    {
                        stat.speed = speed;
                    }
                    stat.wrapMode = wrap;
                    stat.time = startTime;
                    MountsAnim.Play(mountsAnimName);
                    // Updated only after the mount clip plays. If the mapped name has no state,
                    // the null state throws, the catch ignores it and CurrentAnim keeps its old
                    // value.
                    CurrentAnim = anim;
                }
                catch (Exception)
                {
                }
            }
        }

        //动作映射
        private string _AnimMapping(string animName, int cheifType)
        {

            // "attack" is chosen by chief type and "idle_01" maps to the mount's "idle". Any other
            // name passes through unchanged, so "run" stays "run".
            switch (animName)
            {
                case "attack":
                    switch (cheifType)
                    {
                        case 0:
                            return "attack01";
                        case 1:
                            return "attack02";
                        default:
                            return "attack01";
                    }
                case "idle_01":
                    return "idle";
                default:
                    return animName;
            }
        }

        public string CurrentAnim;

        public override void AddShadow()
        {
            base.AddShadow();
            // Also adds a shadow to the mount when one was loaded; without a mount, only the base
            // call runs.
            Transform root = transform.Find("ma");
            if (root != null)
            {
                YKApplication.Instance.GetManager<GraphicsManager>().AddShadow(root.gameObject);
            }
        }

        public override void OnParade()
        {
            // The rider plays "idle_01" while _AnimMapping gives the mount "idle".
            PlayAnimtation("idle_01", WrapMode.Loop, 0.5f, UnityEngine.Random.Range(0f, 1f));
        }

    }
}
