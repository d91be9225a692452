/*
 * Shows story chat text either as a bubble over a role in the battle scene or as a line in the
 * story chat window. Role views come from BattleManager, role stats from BagManager, and display
 * data from RoleConfig. Each path draws the bubble through ChatBubbleUIManager, anchored under the
 * chat window's transform. GameStoryManager.s_instanc supplies the solo flag, the solo role ids
 * and the window dictionary. Those must be set up before any method here runs. The bubble variants
 * pick their speaker either by highest fighting power or by the player's country.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Demo;
using UnityEngine;
using YoukiaUnity;
using YoukiaUnity.App;

/// <summary>
/// 剧情动作表中对应聊天动作的方法调用
/// </summary>
public class ChatAction
{
    /// <summary>
    /// 显示聊天信息
    /// </summary>
    /// <param name="content">聊天内容</param>
    /// <param name="showType">聊天类型</param>
    /// <param name="roleId">角色id</param>
    /// <param name="duration">持续时间</param>
    /// <param name="showPos">展示在遮罩上的位置</param>
    public void ShowChat(string content, int showType, long roleId, float duration, int showPos)
    {
        // Null content is only logged; execution continues, so null text can still reach the
        // window or bubble.
        if (content == null)
        {
            YoukiaCore.Log.Error("剧情配置未转码");
        }
        // In solo mode, positions 0 and 1 replace the configured role id with entries 0 and 1 of
        // SoloRoleIdArray; any other position keeps the passed id.
        if (GameStoryManager.s_instanc.IsSolo)
        {
            if (showPos == 0)
            {
                roleId = (int)GameStoryManager.s_instanc.SoloRoleIdArray[0];
            }
            else if (1 == showPos)
            {
                roleId = (int)GameStoryManager.s_instanc.SoloRoleIdArray[1];
            }
        }
        // showType is cast without a range check; values other than 1 (ShowOnRole) and 2
        // (ShowOnUI) fall through to default and show nothing.
        var type = (ChatShowType)showType;
        var path = Def.eWindowType.GameStoryChatWindow.ToString();
        switch (type)
        {
            case ChatShowType.ShowOnRole:
                #region 显示在角色身上
                BattleManager bm = YKApplication.Instance.GetManager<BattleManager>();
                // This branch indexes WindowDic directly, so the chat window must already be
                // registered, unlike the UI branch, which checks ContainsKey first.
                var window = GameStoryManager.s_instanc.WindowDic[path];
                var canvasTransform = window.transform;
                Transform roleTransform = null;

                System.Collections.Generic.List<RoleView> roleViews = null;
                // Solo mode asks for side -1; otherwise showPos doubles as the side whose role
                // views are searched.
                if (GameStoryManager.s_instanc.IsSolo)
                {
                    roleViews = bm.GetRoleViews(-1);
                }
                else
                {
                    roleViews = bm.GetRoleViews(showPos);
                }

                RoleView targetView = null;
                // For solo position 1, the id is treated as a battle id and resolved through
                // GetRoleView. roleId is then replaced by that view's config id, so the RoleConfig
                // lookup below uses a config id.
                if (GameStoryManager.s_instanc.IsSolo && showPos == 1)
                {
                    targetView = bm.GetRoleView((ulong)roleId);
                    if (null == targetView)
                    {
                        return;
                    }
                    roleId = targetView.Config.id;
                }
                else
                {
                    // Find returns the first view whose config id matches, so with duplicate
                    // config ids the earliest view in the list speaks.
                    targetView = roleViews.Find((RoleView v) => { return v.Config.id.Equals(roleId); });
                    if (null == targetView)
                    {
                        YoukiaCore.Log.Error("警告：服务器没有提供sid为 " + roleId + " 的角色，找配置！！！");
                        return;
                    }
                }

                roleTransform = targetView.transform;
                var camera = bm.GameCamera;

                var cfg = YoukiaCore.ConfigManager.Instance.GetConfigFromDic<RoleConfig>(roleId);

                // The icon name gets "_Small" appended, e.g. icon "hero01" becomes "hero01_Small".
                ChatBubbleUIManager.Instance.Say(cfg.id, cfg.name, cfg.icon + "_Small", content, duration, targetView, camera, showPos, canvasTransform);
                #endregion
                break;
            case ChatShowType.ShowOnUI:
                #region 显示在游戏画面上
                // The UI branch copies the arguments into a StoryChatContent. If the chat window
                // is not registered, the message is dropped silently.
                var gscc = new StoryChatContent
                {
                    ChatPosition = showPos,
                    ChatContent = content,
                    HideDelayTime = duration,
                    RoleSid = roleId
                };
                if (GameStoryManager.s_instanc.WindowDic.ContainsKey(path))
                {
                    GameStoryChatWindow gscw = GameStoryManager.s_instanc.WindowDic[path].GetComponent<GameStoryChatWindow>();
                    gscw.Say(gscc);
                }
                #endregion
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// 在战斗力最高的人上面显示冒泡他说的话
    /// </summary>
    /// <param name="content">聊天内容</param>
    /// <param name="position"></param>
    /// <param name="fightingLv"></param>
    /// <param name="duration">显示时间</param>
    public void ShowBubbleChat(string content, int position, int fightingLv, float duration)
    {
        BattleManager bm = YKApplication.Instance.GetManager<BattleManager>();
        var path = Def.eWindowType.GameStoryChatWindow.ToString();
        Transform canvasTransform = GameStoryManager.s_instanc.WindowDic[path].transform;
        RoleView targetView = null;
        // Only side 0 is searched for the speaker.
        var roleViews = bm.GetRoleViews(0);
        List<RoleData> _RoleDataList = new List<RoleData>();
        for (int i = 0; i < roleViews.Count; i++)
        {
            // Views whose battle uid has no entry in the bag are skipped, so they can never be
            // chosen as speaker.
            var roleData = BagManager.Inst.GetRoleDataByUid(roleViews[i].GetController<BattleRoleController>().BattleRole.Data.Uid.ToString());
            if (roleData != null)
            {
                _RoleDataList.Add(roleData);
            }
        }

        //按战斗力排序
        _RoleDataList = _RoleDataList
            .OrderByDescending(v => v.Fighting)
            .ToList();
        // After the descending sort, element 0 has the highest Fighting. For example, values 1200,
        // 3000 and 2500 pick the 3000 role. An empty list makes index 0 throw, so at least one
        // side-0 role must be in the bag.
        targetView = roleViews.Find((RoleView v) => { return v.Config.id.Equals(_RoleDataList[0].baseConfig.id); });

        var camera = bm.GameCamera;

        // The bubble always uses position 0, and the speaker id comes from the bag's sid, not from
        // the view's config.
        ChatBubbleUIManager.Instance.Say(_RoleDataList[0].sid, _RoleDataList[0].baseConfig.name, _RoleDataList[0].baseConfig.icon + "_Small", content, duration, targetView, camera, 0, canvasTransform);
    }

    /// <summary>
    /// 漂浮监听在吴蜀魏三个中角色之一出
    /// </summary>
    /// <param name="content">聊天内容</param>
    /// <param name="sid_wei"></param>
    /// <param name="sid_shu"></param>
    /// <param name="sid_wu"></param>
    /// <param name="camp"></param>
    /// <param name="duration"></param>
    public void ShowBubbleChatWithSid(string content, long sid_wei, long sid_shu, long sid_wu, int camp, float duration)
    {
        BattleManager bm = YKApplication.Instance.GetManager<BattleManager>();
        var path = Def.eWindowType.GameStoryChatWindow.ToString();
        Transform canvasTransform = GameStoryManager.s_instanc.WindowDic[path].transform;
        // As with audio, Wei is the default, so a country outside the three uses sid_wei.
        long sid = sid_wei;

        PlayerCountry country = PlayerModel.Inst.Country;
        if (country == PlayerCountry.Wei)
        {
            sid = sid_wei;
        }
        else if (country == PlayerCountry.Shu)
        {
            sid = sid_shu;
        }
        else if (country == PlayerCountry.Wu)
        {
            sid = sid_wu;
        }
        RoleView targetView = null;
        RoleData roleData = null;
        // camp 0 searches side 0; every other camp value searches side 1.
        var roleViews = bm.GetRoleViews(camp == 0 ? 0 : 1);
        for (int i = 0; i < roleViews.Count; i++)
        {
            // The match is on the battle role's sid; the first match wins, and its bag data is
            // then fetched by uid.
            if (roleViews[i].GetController<BattleRoleController>().BattleRole.Data.Sid == sid)
            {
                targetView = roleViews[i];
                roleData = BagManager.Inst.GetRoleDataByUid(roleViews[i].GetController<BattleRoleController>().BattleRole.Data.Uid.ToString());
                break;
            }
        }
        // Both the view and its bag data are required; if either is missing, an error is logged
        // and no bubble appears.
        if (roleData == null || null == targetView)
        {
            Debug.LogError("未在阵营 " + camp + " 找到Sid为 " + sid + " 的武将！！！");
            return;
        }

        var camera = bm.GameCamera;
        ChatBubbleUIManager.Instance.Say(roleData.sid, roleData.baseConfig.name, roleData.baseConfig.icon + "_Small", content, duration, targetView, camera, 0, canvasTransform);
    }
    /// <summary>
    /// 聊天信息结束
    /// </summary>
    public void Finish()
    {
        string path = Def.eWindowType.GameStoryChatWindow.ToString();
        // Finish and SetBackTexture forward only when the chat window is registered; otherwise
        // they are no-ops.
        if (GameStoryManager.s_instanc.WindowDic.ContainsKey(path))
        {
            GameStoryChatWindow gscw = GameStoryManager.s_instanc.WindowDic[path].GetComponent<GameStoryChatWindow>();
            gscw.Finish();
        }
    }
    /// <summary>
    /// 设置聊天信息窗口对应的背景图片
    /// </summary>
    /// <param name="path"></param>
    public void SetBackTexture(string path)
    {
        string chatPath = Def.eWindowType.GameStoryChatWindow.ToString();
        if (GameStoryManager.s_instanc.WindowDic.ContainsKey(chatPath))
        {
            GameStoryChatWindow gspw = GameStoryManager.s_instanc.WindowDic[chatPath].GetComponent<GameStoryChatWindow>();
            gspw.SetBackTexture(path);
        }
    }

    /// <summary>
    /// 聊天信息显示位置
    /// </summary>
    public enum ChatShowType
    {
        /// <summary>
        /// 在角色身上显示对话
        /// </summary>
        ShowOnRole = 1,
        /// <summary>
        /// 在UI上显示对话
        /// </summary>
        ShowOnUI = 2
    }
}

/// <summary>
/// 聊天信息
/// </summary>
public class StoryChatContent
{
    /// <summary>
    /// 聊天位置
    /// </summary>
    public int ChatPosition;
    /// <summary>
    /// 聊天内容
    /// </summary>
    public string ChatContent;
    /// <summary>
    /// 聊天信息持续时间
    /// </summary>
    public float HideDelayTime;
    /// <summary>
    /// 武将的sid
    /// </summary>
    public long RoleSid;
}
