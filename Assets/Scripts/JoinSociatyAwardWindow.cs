/*
 * Shows the reward items for a one-time join-Sociaty task and a button whose label and action
 * depend on the task's state in JoinSociatyAwardModel. OnAwake caches the controls, wires the
 * close button and loads the two background images once. Initialization draws the panel, binds the
 * button's red point and subscribes ShowPanel to the JoinSociatyAwardStateChange event, so every
 * state change redraws the window. OnDestroy removes that subscription. Each ShowPanel call
 * refills the reward list and rebuilds the submit button's click handler from scratch.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using YoukiaCore;
using YoukiaUnity;
using YoukiaUnity.App;

class JoinSociatyAwardWindow : MonoSwitch
{
    MyScrollList scrollList;

    AorButton submitBut;

    Text btnName;

    AorImage bgFlagImage;

    AorImage roleImage;

    AorImage titleImage;

    AorImage tipImage;

    public override void OnAwake()
    {
        base.OnAwake();
        // The close button is bound here rather than in ShowPanel, so redrawing never stacks extra
        // close listeners.
        base.transform.Find("btn_close").GetComponent<AorButton>().onClick.AddListener(Close);
        scrollList = base.transform.Find("ItemList").GetComponent<MyScrollList>();
        submitBut = base.transform.Find("SubmitBtn").GetComponent<AorButton>();
        btnName = submitBut.transform.Find("Text").GetComponent<Text>();
        Transform bg = base.transform.Find("BG");
        bgFlagImage = bg.Find("Flag").GetComponent<AorImage>();
        roleImage = bg.Find("Role").GetComponent<AorImage>();
        bgFlagImage.LoadImage("Textures/Activity/JoinSociatyAward/BG_Falg_RGB", "BG_Falg_RGB", null, "Textures/Activity/JoinSociatyAward/BG_Falg_Mat");
        roleImage.LoadImage("Textures/NPC/Npc_JoinSociatyAwardNew_RGB", "Npc_JoinSociatyAwardNew_RGB", null, "Textures/NPC/Npc_JoinSociatyAwardNew_Mat");
    }

    protected override void Initialization()
    {
        base.Initialization();
        ShowPanel();
        submitBut.transform.Find("RedPointPref").GetComponent<RedPointPref>().Init(RedPointType.FirstJoinSociaty);
        // The same ShowPanel delegate must be passed to RemoveEvent in OnDestroy for the
        // subscription to be released.
        Main.Inst.GlobalEvent.AddEvent(eNameUI.JoinSociatyAwardStateChange, ShowPanel);
    }
    private void Close()
    {
        ShowWindowManager.Instance.CloseUI(Def.eWindowType.JoinSociatyAwardWindow);
    }

    private void ShowPanel(params object[] args)
    {
        // The award config sid is stored as a global definition string and parsed to an int before
        // the lookup.
        int sid = GameUtils.Str2Int(GameUtils.GetGlobalDef(GlobalDef.FirstJoinSocityAwaedSid));
        List<AwardData> awardList = ConfigManager.Instance.GetConfigFromDic<AwardConfig>(sid).ParseItemToAwardData();
        // The scroll list is asked for awardList.Count entries, and this callback fills each entry
        // from awardList at the same index.
        scrollList.StartUpdataDragInfo(awardList.Count, delegate (Transform _trans, int _index)
        {
            _trans.GetComponent<ItemPref>().SetData(awardList[_index], true, true);
        }, "TSUprefabs/BagView/OnlyBagItem");
        // Only UnFinish gets the first label; every other state shows the second.
        btnName.text = ((JoinSociatyAwardModel.Inst.State == TaskState.UnFinish) ? Lang.get("JoinSociatyAward_Btn_1") : Lang.get("JoinSociatyAward_Btn_2"));
        // Replacing onClick with a fresh event drops listeners from earlier ShowPanel calls, so
        // one click runs exactly one handler.
        submitBut.onClick = new Button.ButtonClickedEvent();
        submitBut.SetGray(JoinSociatyAwardModel.Inst.State == TaskState.FinishAndGetAward);
        submitBut.onClick.AddListener(() =>
        {
            // The state is read when the button is clicked, not when the panel was drawn.
            switch (JoinSociatyAwardModel.Inst.State)
            {
                case TaskState.UnFinish:
                    {
                        ShowWindowManager.Instance.CloseUI(Def.eWindowType.JoinSociatyAwardWindow);
                        SociatySystemModel.Inst.SociatyButton();
                        break;
                    }
                // After the server callback, the model is set to FinishAndGetAward before the
                // window closes. FinishAndGetAward has no case here, so a click in that state does
                // nothing beyond the button being grayed.
                case TaskState.FinishButNotAward:
                    GameNetBase.getNet<SociatySystemNet>().GetFirstJoinSociatyAward(delegate
                    {
                        JoinSociatyAwardModel.Inst.UpdateState(TaskState.FinishAndGetAward);
                        ShowWindowManager.Instance.CloseUI(Def.eWindowType.JoinSociatyAwardWindow);
                    });
                    break;
            }
        });
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        Main.Inst.GlobalEvent.RemoveEvent(eNameUI.JoinSociatyAwardStateChange, ShowPanel);
    }
}
