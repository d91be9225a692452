/*
 * Plays the cross-battle end effect and then leaves the battle flow. Initialization loads the
 * effect named by CrossBattleSeasonModel in the background, parents it under this window and
 * starts a timer that calls Close. Close shuts the window. On the cross server it stores a
 * callback on CrossBattleLoginView and exits; otherwise it reports the effect as finished at once.
 */
using UnityEngine;
using FrameWork;
using YoukiaCore;
using YoukiaUnity.GUI;
using YoukiaUnity.Resource;
using YoukiaUnity.ResourceInternal;

/// <summary>
/// Cross battle end effect window.
/// </summary>
public class CrossBattleEndWindow : GuiTreeController
{

    public override void OnAwake()
    {
        base.OnAwake();
    }

    protected override void Initialization()
    {
        base.Initialization();
        Main.Inst.GetManager<ResourcesManager>().LoadObject(CrossBattleSeasonModel.Instance.GetEffectPath(), (res) => 
        {
            FResourceRefKeeper resourceRefKeeper = res as FResourceRefKeeper;
            // The load finishes later, so the window may already be destroyed by then; Unity's
            // overloaded null test on this and gameObject catches that before anything is
            // attached.
            if(null == res || this == null || null == gameObject)
            {
                return;
            }
            resourceRefKeeper.gameObject.transform.SetParent(transform, false);
            RectTransform selfRectTransForm = resourceRefKeeper.gameObject.GetComponent<RectTransform>();
            // Zero offsets pin the effect's edges to its anchors inside this window.
            selfRectTransForm.offsetMin = Vector2.zero;
            selfRectTransForm.offsetMax = Vector2.zero;
            var effItemAnimator = resourceRefKeeper.gameObject.GetComponent<Animator>();
            // Fixed delay in seconds before the window closes itself.
            float animTime = 2.88f;
            TimerManager.AddTimer(animTime, () => 
            {
                if (this == null || null == gameObject)
                    return;
                Close();
            }, true);
        });
    }

    private void Close(params object[] arms)
    {
        ShowWindowManager.Instance.CloseUI(Def.eWindowType.CrossBattleEndWindow);
        if(CrossBattleModel.Inst.IsInServer)
        {
            // CrossBattleLoginView runs and clears this callback in its OnDestroy, so the finish
            // notice waits until that view is destroyed.
            CrossBattleLoginView.callBack = () =>
            {
                SpecialWindowModel.Inst.OnReceiveCrossBattleEndEffectOver();
            };
            CrossBattleModel.Inst.Exit();
        }
        else
        {
            SpecialWindowModel.Inst.OnReceiveCrossBattleEndEffectOver();
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

    }
}
