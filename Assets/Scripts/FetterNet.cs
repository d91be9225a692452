/*
 * Registers a listener for "fetter_list" pushes. It appends each pushed id, parsed with Str2Long,
 * to FetterModel.Instance's active list and raises the show-effect flag once at least one id
 * arrives. RegistBroadcast performs this registration.
 */
using UnityEngine;
using YoukiaCore;
using p4;

public class FetterNet : GameNetBase
{
    /// <summary>
    /// 新手引导完成之后调用，注册广播
    /// </summary>
    public void RegistBroadcast() 
    {
        BroadcastAddFetter();
    }

    #region broadcast
    /// <summary>
    /// 广播新缘分列表
    /// </summary>
    public void BroadcastAddFetter()
    {
        GlobalNet.addEvent("fetter_list", delegate(ErlKVMessage _msg)
        {
            ErlKVMessage _returnMsg = _msg;

            ErlArray _erlArr = _returnMsg.getValue("msg") as ErlArray;
            GameUtils.PrintCmdInfo(_returnMsg);

            int count = _erlArr.Value.Length;
            for (int i = 0; i < count; i++)
            {
                FetterModel.Instance.ActivedFetterSidList.Add(GameUtils.Str2Long(_erlArr.Value[i].getValueString()));
            }

            if (count > 0)
                FetterModel.Instance.SetShowEffectFlag();
        });
    }
    #endregion broadcast
}
