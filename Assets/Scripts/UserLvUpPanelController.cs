/*
 * Shows a level-up popup that steps through a queue of level-up records taken from the window's
 * start arguments. Initialization finds its child nodes by path, reads the queue and a close
 * callback, then calls RefreshView. RefreshView dequeues one record, fills in the old and new
 * level text, rebuilds the award and unlock lists, attaches an effect and plays a sound. Two
 * seconds later DelayCloseWindowOrShowNext either shows the next record or closes the window,
 * handing over the stored callback. The queue must hold at least one record whenever RefreshView
 * runs, because it dequeues without checking.
 */
using UnityEngine;
using YoukiaUnity.GUI;
using YoukiaUnity.GUI.AorUI.Core;
using YoukiaUnity.GUI.AorUI.layout;
using System.Collections.Generic;

public class UserLvUpPanelController : GuiTreeController
{
    UIProgressBar pb;
    AorWindowBase mThisWindow;

    UnityEngine.UI.Text mOldLV;
    UnityEngine.UI.Text mNewLV;
    Transform mAwardContent;

    Transform mUnlockContent;
    GameObject mUnlockPanel;
    GameObject mUnlockItemPref;

    AorButton mCloseBtn;

    private int oldLv;
    private int nowLv;

    private List<AwardData> mAwardlist;

    private System.Collections.Generic.Queue<UserlVUpItemData> mAllDataQueue ;
    private Color32 mAwardTitleColor = new Color32(0xE1, 0xD5, 0xC0, 0x00);
    private Color32 mAwardCountColor = new Color32(0x90, 0xB9, 0x99, 0x00);

    private YoukiaCore.CallBack mCloseCallBack;


    protected override void Initialization()
    {
        base.Initialization();
        mOldLV = transform.Find("StretchNode/BGNode/LvShowNode/oldLv").GetComponent<UnityEngine.UI.Text>();
        mNewLV = transform.Find("StretchNode/BGNode/LvShowNode/nowLv").GetComponent<UnityEngine.UI.Text>();
        mAwardContent = transform.Find("StretchNode/AwardPanel/Content");
        mUnlockPanel = transform.Find("StretchNode/UnlockPanel").gameObject;
        mUnlockContent = mUnlockPanel.transform.Find("Content");
        mUnlockItemPref = mUnlockPanel.transform.Find("ItemPref").gameObject;
        mThisWindow = transform.GetComponent<AorWindowBase>();
        // StartArgs must carry the record queue at index 0 and the close callback at index 1; the
        // as casts yield null if either has another type.
        object[] _args = (gameObject.GetComponent<AorWindowBase>() as AorSwitchableUI).StartArgs;
        mAllDataQueue = _args[0] as System.Collections.Generic.Queue<UserlVUpItemData>;
        mCloseCallBack = _args[1] as YoukiaCore.CallBack;
        RefreshView();

    }


    void OnCloseBtn()
    {
        // Closes with a null callback, so mCloseCallBack is not passed on this path.
        ShowWindowManager.Instance.CloseUI(Def.eWindowType.UserLvUpWindow, null);
    }

    /// <summary>
    /// 关闭页面或者显示下一段
    /// </summary>
    void DelayCloseWindowOrShowNext()
    {
        // RefreshView has already dequeued the record on screen, so a nonzero count means another
        // level-up is still waiting.
        if (mAllDataQueue.Count > 0)
        {
            //  用户升级数据，显示下一段
            RefreshView();

        }
        else
        {
            //关闭页面
            ShowWindowManager.Instance.CloseUI(Def.eWindowType.UserLvUpWindow, mCloseCallBack);
        }
    }

  

    public void RefreshView()
    {
        UserlVUpItemData _UpData = mAllDataQueue.Dequeue();
        oldLv = _UpData.OldLV;
        nowLv = _UpData.NowLV;
        mAwardlist = _UpData.GetAward;

        mNewLV.text = nowLv.ToString();
        mOldLV.text = oldLv.ToString();
        RefreshAward();

        RefreshUnlock();

        //特效
        AorUIAssetLoader.LoadPrefabFromPool("Effect/Ui_effect/zhugongshengji_effect/zhugongshengji_effect", (_LoadObject) =>
        {
            // Unity's overloaded equality treats a destroyed component as null, so if the window
            // closed before loading finished, the loaded effect is destroyed instead of parented.
            if (this == null)//调用时页面已关闭
            {
                GameObject.Destroy(_LoadObject);
                return;
            }
            if (_LoadObject != null)
            {
                _LoadObject.transform.SetParent(transform, false);
            }
            return;
        });
        // After the sound, a non-repeating two-second timer calls DelayCloseWindowOrShowNext,
        // which chains the records one after another.
        GameAudioManager.Inst.PlaySoundWithConfigID(6);
        //展示2秒 调用用户升级回调
        YoukiaCore.TimerManager.AddTimer(2.0f, DelayCloseWindowOrShowNext, true, false, 0);
    }

    //更新经验条
    public void InitPBH()
    {
        // Casting to float avoids integer division; for example 300 exp against 1000 needed for
        // nowLv gives 0.3.
        float num = (float)PlayerModel.Inst.GetCoinCount(ResType.Res_Exp) / PlayerModel.Inst.GetExpByLv(nowLv);
        pb.SetPercent(num);
    }
    /// <summary>
    /// 奖励
    /// </summary>
    void RefreshAward()
    {
        // Old entries are cleared because this runs again for each queued record.
        GameUtils.ClearChildren(mAwardContent);
        Transform t = transform.Find("StretchNode/AwardPanel/AwardItemPref");

        for (int i = 0; i < mAwardlist.Count; i++)
        {
            int index = i;
            ItemData _temItemData = ItemData.GetNewItemData(mAwardlist[index].sid, mAwardlist[index].uid, mAwardlist[index].num);
            string str = ColorTools.HandlerTextAddColor(mAwardTitleColor, _temItemData.name) + ColorTools.HandlerTextAddColor(mAwardCountColor, "×" + _temItemData.count);
            GameObject go = GameUtils.addChild(t.gameObject, mAwardContent, true);
            // Clones are named by list position, so children read 0, 1, 2 and so on.
            go.name = index.ToString();
            ItemPref pref = go.GetComponent<ItemPref>();
            pref.SetData(mAwardlist[index], false, false);
            pref.ShowName(true, false, null);
        }
    }
    
    //解锁功能
    public void RefreshUnlock()
    {
        //清理显示区域
        GameUtils.ClearChildren(mUnlockContent);

        //功能开启配置
        List<FuncOpenConfig> li1 = FunctionModel.Instance.GetOpenFuncsByUserLv(nowLv);
        List<FuncOpenConfig> li2 = FunctionModel.Instance.GetOpenFuncsByUserLv(nowLv + 1);

        // The unlock panel is hidden only when neither the current level nor the next level opens
        // any feature.
        mUnlockPanel.SetActive(li1.Count + li2.Count != 0);

        //显示
        for (int i = 0; i < li1.Count; i++)
        {
            GameObject obj = GameUtils.addChild(mUnlockItemPref, mUnlockContent, true);
            UserLvUpUnlockItem itm = obj.GetComponent<UserLvUpUnlockItem>();
            // Features opening at the reached level pass 0, while next-level ones pass that level;
            // at nowLv 10, the second loop passes 11.
            itm.Init(li1[i],0);
        }
        for (int i = 0; i < li2.Count; i++)
        {
            GameObject obj = GameUtils.addChild(mUnlockItemPref, mUnlockContent, true);
            UserLvUpUnlockItem itm = obj.GetComponent<UserLvUpUnlockItem>();
            itm.Init(li2[i],nowLv + 1);
        }
    }

   

}
