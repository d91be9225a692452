/*
 * Controls the mask window. A pointer release runs MaskWindowModel's EventUpcallback if one is set
 * and closes the window when autoClose is on. The global CloseMaskWindow event runs the one-shot
 * closeCallback and then closes the window. The subscription is added in OnAwake and removed in
 * OnDestroy.
 */
using UnityEngine;
using System;
using YoukiaUnity.GUI;
using YoukiaUnity.GUI.AorUI.Core;
using YoukiaUnity.GUI.AorUI.events;
using YoukiaUnity.GUI.AorUI.Core.DataBinding;
using YoukiaUnity.App;
using YoukiaCore;
using DG.Tweening;

public class MaskWindowController : GuiTreeController
{
    public override void OnAwake()
    {
        base.OnAwake();
        Main.Inst.GlobalEvent.AddEvent(eNameUI.CloseMaskWindow, Close);
    }

    protected override void Initialization()
    {
        base.Initialization();

        AorUIEventListener eventHander = base.GetComponent<AorUIEventListener>();
        eventHander.onEventUp.AddListener((obj, eventData) => {
            if (MaskWindowModel.Inst.EventUpcallback != null)
            {
                MaskWindowModel.Inst.EventUpcallback();   
            }
            
            // autoClose is checked after the callback runs, so the callback can change it before
            // the close decision.
            if (MaskWindowModel.Inst.autoClose)
            {
                ShowWindowManager.Instance.CloseUI(Def.eWindowType.MaskWindow);
            }
        });
    }

    private void Close(params object[] arms)
    {
        if (null != MaskWindowModel.Inst.closeCallback)
        {
            MaskWindowModel.Inst.closeCallback();
            // closeCallback is cleared after it runs, so each registration fires once;
            // EventUpcallback is not cleared and fires on every release.
            MaskWindowModel.Inst.closeCallback = null;
        }

        ShowWindowManager.Instance.CloseUI(Def.eWindowType.MaskWindow);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        Main.Inst.GlobalEvent.RemoveEvent(eNameUI.CloseMaskWindow, Close);
    }
}
