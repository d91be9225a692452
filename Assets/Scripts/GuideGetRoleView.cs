/*
 * Runs a guide cutscene. It loads a mount model and a hero model chosen by the player's country,
 * seats the hero on the mount, then moves the pair into the main-city scene while a camera
 * animator on a LookAt object plays. Loads chain through nested callbacks, each returning early
 * and destroying the late object if this view is already destroyed. When the mount reaches its
 * first stop, OnCallBackSuccess fires and the charge clip plays. The caller then calls
 * OnRoleTalkFinish for the second run, after which the view hides and a timer restores the camera
 * and destroys both objects.
 */
using System.Collections.Generic;

using YoukiaUnity.App;
using YoukiaUnity.Stage;
using YoukiaUnity.Graphics;
using YoukiaUnity.Resource;
using YoukiaUnity.UI;
using Youkia;
using UnityEngine;
using DG.Tweening;
using YoukiaCore;
using FrameWork;

/// <summary>
/// 新手引导-获得武将，主界面
/// </summary>
public class GuideGetRoleView : MonoSwitch
{
    /// <summary>
    /// Collects the animation clip and camera controller references loaded by this view.
    /// </summary>
    List<FResourceRef> rRefs = new List<FResourceRef>();

    public CallBack OnCallBackSuccess;              //动画执行完的回调
    public CallBack OnCallBackFailed;               //IOS加载失败的回调
    public GuideConfig conf;                        //数据
    private Transform root;                         // 马主角的模型root
    private Animation aniMa;                        // 马主角的动画组件
    private Animation aniHero;                      // 武将动画
    private List<AnimSprite> xiaobings;             // 小兵列表

    #region Initialization
    /// <summary>
    /// Subscribes to OnReleaseGame so a game release destroys the view; OnDestroy removes the
    /// handler.
    /// </summary>
    protected override void Initialization()
    {
        base.Initialization();
        xiaobings = new List<AnimSprite>(13);
        // 自动排到UI前面，制作动画时Z轴排序靠前些，免得被UI遮挡
        transform.SetSiblingIndex(1);

        // 加载模型 - 马主角
        LoadModel_Hero();

        Main.Inst.GlobalEvent.AddEvent(eName.OnReleaseGame, OnReceiveReleaseGame);
    }

    private void LoadModel_Hero()
    {
        // conf.param is indexed by country minus one, e.g. country 2 reads param[1]; each entry is
        // split on '|' into mount path and hero path.
        string[] modelPathes = conf.param[(int)PlayerModel.Inst.Country - 1].Split('|');
        // 马 + 马主角
        YKApplication.Instance.GetManager<ResourcesManager>().LoadObject(modelPathes[0], (ma) =>
        {
            // A null mount calls OnCallBackFailed, while a null hero further down returns without
            // any callback.
            if (ma == null)
            {
                if (OnCallBackFailed != null)
                {
                    OnCallBackFailed();
                }
                return;
            }
            // 如果角色选定以后，退出引导（很可能是网络断线），这个模型加载完成以后再添加，
            // 这时候引导界面已经释放，禁止加载
            if (this == null)
            {
                Destroy((ma as FResourceRefKeeper).gameObject);
                return;
            }
            FResourceRefKeeper keeper = (FResourceRefKeeper)ma;
            this.root = keeper.transform;
            // Looked up before the hero load so the hero can be parented under it, keeping its
            // local transform (worldPositionStays false).
            Transform zuodian = root.Find("zuodian");
            // 英雄
            YKApplication.Instance.GetManager<ResourcesManager>().LoadObject(
                modelPathes[1],
                (role) =>
                {
                    if (role == null)
                    {
                        return;
                    }
                    // 如果角色选定以后，退出引导（很可能是网络断线），这个模型加载完成以后再添加，
                    // 这时候引导界面已经释放，禁止加载
                    if (this == null)
                    {
                        Destroy((role as FResourceRefKeeper).gameObject);
                        return;
                    }
                    FResourceRefKeeper role_ = (FResourceRefKeeper)role;
                    role_.transform.SetParent(zuodian, false);
                    aniMa = root.GetComponent<Animation>();
                    aniMa.Play("run");
                    // The delay is parsed from the value string of GlobalConfig 49; float.Parse
                    // throws if that string is not numeric.
                    TimerManager.AddTimer(float.Parse(ConfigManager.Instance.GetConfigFromDic<GlobalConfig>(49).value), () =>
                    {
                        GameAudioManager.Inst.PlaySoundWithConfigID(10000);
                    }, true);
                    // 英雄跑步动画
                    aniHero = role_.GetComponent<Animation>();
                    aniHero.Play("run");

                    // 为 aniHero, aniMa 加载动画片段
                    AddHouseAnimationClip(aniMa, "dantiao_chongci", null);
                    // The hero's clip folder comes from its model path; see AddChiefAnimationClip.
                    AddChiefAnimationClip(modelPathes[1], aniHero, "dantiao_chongci", null);
                    // 为 root 增加影子
                    AddShadow(root);
                    // 增加小兵模型
                    LoadModel_XiaoBing();
                });
        });
    }

    private void OnReceiveReleaseGame(params object[] args)
    {
        Destroy(gameObject);
    }

    /// <summary>
    /// Moves the mount under the scene object "zhucheng_scene_Combined", which must exist for
    /// .transform to work. It starts at local z 285, facing 170 degrees.
    /// </summary>
    private void LoadModel_XiaoBing()
    {
        Transform fightRoot = GameObject.Find("zhucheng_scene_Combined").transform;
        Transform lookat = fightRoot.Find("LookAt");

        // 调整马主角的位置
        root.transform.localScale = new Vector3(1, 1, 1);
        root.transform.SetParent(fightRoot, false);
        root.transform.localRotation = Quaternion.Euler(0, 170, 0);
        root.transform.localPosition = new Vector3(0, 1, 285);
        Vector3 lookludatelx = lookat.transform.localPosition;
        Quaternion lookludatery = lookat.transform.localRotation;

        //加载动画，播放
        YKApplication.Instance.GetManager<ResourcesManager>().LoadObject("CinemaClips/toucheng/Camera_toucheng_01", (ani) =>
        {
            if (ani == null)
            {
                return;
            }
            // 如果角色选定以后，退出引导（很可能是网络断线），这个模型加载完成以后再添加，
            // 这时候引导界面已经释放，禁止加载
            if (this == null)
            {
                Destroy((ani as FResourceRefKeeper).gameObject);
                return;
            }
            this.rRefs.Add((ani as FResourceRef));
            m_kNewAnimator = (ani as FResourceRef).Asset as RuntimeAnimatorController;
            Animator lookatAnimatorck = lookat.GetComponent<Animator>();
            // The original controller is kept so the timer in OnRoleTalkFinish can restore it.
            m_kOriginAnimator = lookatAnimatorck.runtimeAnimatorController;
            lookatAnimatorck.runtimeAnimatorController = m_kNewAnimator;
            lookatAnimatorck.enabled = true;

            m_kNewAnimator = (ani as FResourceRef).Asset as RuntimeAnimatorController;
            m_kAnimator_LookAt = lookat.GetComponent<Animator>();
            m_kAnimator_LookAt.runtimeAnimatorController = m_kNewAnimator;
            m_kAnimator_LookAt.enabled = true;
            m_kAnimator_LookAt.applyRootMotion = false;
            m_kAnimator_LookAt.Play("toucheng_01");

            // A 2.5 s linear move from z 285 to 258; OnRoleMoveComplete runs on arrival.
            root.transform.DOLocalMove(new Vector3(0, 0, 258), 2.5f).SetEase(Ease.Linear).OnComplete(OnRoleMoveComplete);  //这里别改数字，这个是会读秒，位置根据时间计算出来的
        });
    }

    //当马移动到指定位置的时候
    private void OnRoleMoveComplete()
    {
        aniMa.Play("idle");
        aniHero.Play("idle_01");
        for (int i = 0; i < xiaobings.Count; i++)
            xiaobings[i].Play("blue_idle");

        // After 1 s, OnRoleStartPlayAnimation plays "dantiao_chongci", a clip added earlier
        // through AddHouseAnimationClip and AddChiefAnimationClip.
        TimerManager.AddTimer(1f, OnRoleStartPlayAnimation, true);
    }

    private void OnRoleStartPlayAnimation()
    {
        // Called directly, so it must be set before the first move completes; it fires again in
        // OnRoleTalkFinish.
        OnCallBackSuccess();
        aniMa.Play("dantiao_chongci");
        aniHero.Play("dantiao_chongci");
    }

    //当马匹说完话第二次移动的时候
    public void OnRoleTalkFinish()
    {
        // Second run: a 4 s linear move from z 258 to 200 while the camera plays toucheng_02.
        // Needs m_kAnimator_LookAt, which is set only after the camera controller loads.
        aniMa.Play("run");
        aniHero.Play("run");
        root.transform.DOLocalMove(new Vector3(0, 0, 200), 4f).SetEase(Ease.Linear);        //这里别改数字，这个是会读秒，位置根据时间计算出来的

        m_kAnimator_LookAt.applyRootMotion = false;
        m_kAnimator_LookAt.Play("toucheng_02");

        // The wait comes from the LookAt animator's "Time_2" float parameter. When it ends, the
        // original controller is restored, the animator is disabled, and the mount and this view
        // are destroyed.
        float nowTime = m_kAnimator_LookAt.GetFloat("Time_2");

        TimerManager.AddTimer(nowTime, () =>
        {
            m_kAnimator_LookAt.runtimeAnimatorController = m_kOriginAnimator;
            m_kAnimator_LookAt.enabled = false;

            Destroy(root.gameObject);
            Destroy(gameObject);
        }, true);
        OnCallBackSuccess();
        // The view hides at once; the pending timer still destroys it later.
        gameObject.SetActive(false);
    }
    #endregion


    /// <summary>
    /// 添加武将动画
    /// </summary>
    private void AddHouseAnimationClip(Animation anim, string name, System.Action callback)
    {
        // If the Animation already has a clip of that name, it warns and calls back at once
        // instead of loading. Otherwise the clip loads from "Role/ma/fbx/<name>", is added under
        // that name, and its reference is kept.
        if (anim[name] != null)
        {
            Log.Warning("武将" + this.gameObject.name + "动作" + name + "重复加载，美术大哥请在预制体中清除！");
            if (callback != null)
            {
                callback();
            }
            return;
        }
        Main.Inst.GetManager<ResourcesManager>().LoadObject("Role/ma/fbx/" + name, (obj) =>
        {
            if (obj == null)
            {
                return;
            }
            // 如果角色选定以后，退出引导（很可能是网络断线），这个模型加载完成以后再添加，
            // 这时候引导界面已经释放，禁止加载
            if (this == null)
            {
                Destroy((obj as FResourceRefKeeper).gameObject);
                return;
            }
            FResourceRef data = obj as FResourceRef;
            AnimationClip clip = data.Asset as AnimationClip;
            anim.AddClip(clip, name);
            rRefs.Add(data);

            if (callback != null)
            {
                callback();
            }
        }, true);
    }

    /// <summary>
    /// 为模型增加人物本体亮度的投影
    /// </summary> 
    public void AddShadow(Transform model)
    {
        YKApplication.Instance.GetManager<GraphicsManager>().AddShadow(model.gameObject);
    }


    /// <summary>
    /// 添加武将动画
    /// </summary>
    private void AddChiefAnimationClip(string modelPath, Animation anim, string name, System.Action callback)
    {
        if (anim[name] != null)
        {
            Log.Warning("武将" + this.gameObject.name + "动作" + name + "重复加载，美术大哥请在预制体中清除！");
            if (callback != null)
            {
                callback();
            }
            return;
        }
        string path;
        // Takes the first two path segments. Splitting on '$' and '/' turns "Role$hero/x" into
        // "Role/hero$fbx$<name>" with asset bundles or "Role/hero/fbx/<name>" without, and a plain
        // "Role/hero/x" gives "Role/hero/fbx/<name>".
        if (modelPath.Contains("$"))
        {
            string[] list = modelPath.Split('$', '/');
            if (YKApplication.Instance.UsedAssetBundle)
            {
                path = list[0] + "/" + list[1] + "$fbx$" + name;
            }
            else
            {
                path = list[0] + "/" + list[1] + "/fbx/" + name;
            }
        }
        else
        {
            string[] list = modelPath.Split('/');
            path = list[0] + "/" + list[1] + "/fbx/" + name;
        }
        Main.Inst.GetManager<ResourcesManager>().LoadObject(path, (obj) =>
        {
            if (obj == null)
            {
                return;
            }
            // 如果角色选定以后，退出引导（很可能是网络断线），这个模型加载完成以后再添加，
            // 这时候引导界面已经释放，禁止加载
            if (this == null)
            {
                Destroy((obj as FResourceRefKeeper).gameObject);
                return;
            }
            FResourceRef data = obj as FResourceRef;
            AnimationClip clip = data.Asset as AnimationClip;

            anim.AddClip(clip, name);
            rRefs.Add(data);

            if (callback != null)
            {
                callback();
            }
        }, true);
    }

    protected override void OnDestroy()
    {
        // Removes the release handler added in Initialization before base cleanup.
        Main.Inst.GlobalEvent.RemoveEvent(eName.OnReleaseGame, OnReceiveReleaseGame);
        base.OnDestroy();
    }


    //------------------------------
    private RuntimeAnimatorController m_kOriginAnimator;
    private RuntimeAnimatorController m_kNewAnimator;
    /// <summary>
    /// Animator on the scene's LookAt object, set when the camera controller finishes loading.
    /// </summary>
    private Animator m_kAnimator_LookAt;
}
