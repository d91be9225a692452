/*
 * Runs the map-switch loading screen. On initialization it subscribes to the close event and loads
 * an effect prefab asynchronously, parents it under this view and, half a second later, announces
 * that the loading screen is ready. The close event plays the effect's exit animation. After
 * another half second it clears LoadingController.IsShowLoading, closes this window and signals
 * that loading is complete. OnEnable sets that flag, and OnDestroy removes the close subscription.
 */
using UnityEngine;
using UnityEngine.UI;
using YoukiaCore;
using YoukiaCore.Kit;
using YoukiaUnity.Resource;
using FrameWork;

public class MapLoadingView : YoukiaUnity.App.MonoSwitch
{

    private RawImage mask;
    private Transform effect;

    public override void OnAwake()
    {
        base.OnAwake();
        mask = transform.Find("mask").GetComponent<RawImage>();
        mask.color = new Color(0, 0, 0, 0.003921569f);
    }

    protected override void Initialization()
    {
        base.Initialization();


        Log.Info("MapLoadingView_Initialization");

        Main.Inst.GlobalEvent.AddEvent(eNameUI.SetLoadingMapClose, OnEventClose);

        string name = "zhuchengqiehuan03_effect";

        Main.Inst.GetManager<ResourcesManager>().LoadObject("Effect/Ui_effect/zhuchengqiehuan_effect/" + name, delegate (object obj)
        {

            // The sound plays before the null check, so it is heard even when the load returns
            // nothing.
            GameAudioManager.Inst.PlaySoundWithConfigID(28);
            if (obj == null) return;

            // Unity's overloaded equality reports a destroyed component as null, so if the view
            // was destroyed before the load finished, the loaded instance is destroyed instead of
            // attached.
            if (this == null)
            {
                GameObject.Destroy((obj as FResourceRefKeeper).gameObject);
                return;
            }
            FResourceRefKeeper fx = obj as FResourceRefKeeper;

            fx.transform.SetParent(this.transform, false);
            fx.transform.SetLayer(LayerMask.NameToLayer("UI"));

            fx.transform.localPosition = new Vector3(fx.transform.localPosition.x, fx.transform.localPosition.y, -1000);
            effect = fx.transform;


            TimerManager.AddTimer(0.5f, () =>
            {
                Main.Inst.GlobalEvent.DispatchEvent(eNameUI.OnLoadingMapInited);
            });

        });


    }

    protected override void OnEnable()
    {
        base.OnEnable();
        LoadingController.IsShowLoading = true;
    }
    private void OnEventClose(params object[] args)
    {
        Log.Info("MapLoadingView_OnEventClose");
        // effect is assigned only in the load callback, so this lookup uses the instance that
        // callback parented under the view.
        Animator anim = effect.Find("effect").GetComponent<Animator>();
        anim.Play("zhuchengqiehuan01_effect004_2");
        GameAudioManager.Inst.PlaySoundWithConfigID(28);
        TimerManager.AddTimer(0.5f, () =>
        {
            LoadingController.IsShowLoading = false;
            ShowWindowManager.Instance.CloseUI(Def.eWindowType.MapLoadingView);
            Main.Inst.GlobalEvent.DispatchEvent(eNameUI.LoadingComplete);
            SGGame.Instance.OnReceiceLoadingFinish();
        }, true);

    }

    protected override void OnDisable()
    {
        base.OnDisable();
    }

    protected override void OnDestroy()
    {
        Main.Inst.GlobalEvent.RemoveEvent(eNameUI.SetLoadingMapClose, OnEventClose);
        base.OnDestroy();
    }
}
