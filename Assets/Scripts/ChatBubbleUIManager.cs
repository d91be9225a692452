/*
 * Creates a chat bubble for a speaking role through the shared Instance. Say first asks the battle
 * manager to turn heads toward the speaker. It then loads the left prefab for pos 0, or the
 * default prefab otherwise. The load callback parents the bubble, parks it off screen and attaches
 * an initialised ChatBubbleUI.
 */
using System;
using UnityEngine;
using YoukiaCore;
using YoukiaUnity.App;
using YoukiaUnity.Resource;
using Demo;

/// <summary>
/// 交谈的气泡管理器
/// </summary>
public class ChatBubbleUIManager
{
    // 说xx（气泡UI）
    public void Say(long sid, string roleName, string icon, string content, float duration, RoleView roleView, Camera camera, int pos, Transform parent = null)
    {
        BattleManager battleManager = YKApplication.Instance.GetManager<BattleManager>();

        //设置头
        battleManager.LookAtDialogueChange(roleView, null, 0.5f);

        string path = "TSUprefabs/subs/ChatBubbleUI";
        path = pos == 0 ? "TSUprefabs/subs/ChatBubbleUI_Left" : path;
        YKApplication.Instance.GetManager<ResourcesManager>().LoadObject(path, (obj) =>
        {
            // A failed load returns without creating a bubble.
            if (obj == null)
            {
                return;
            }

            if (this == null)
            {
                UnityEngine.Object.Destroy((obj as FrameWork.FResourceRefKeeper).gameObject);
                return;
            }

            GameObject go = (obj as FrameWork.FResourceRefKeeper).gameObject;
            if (null != parent)
            {
                go.transform.SetParent(parent);
            }

            // Parks the bubble far off screen until ChatBubbleUI.Update writes its first
            // anchoredPosition.
            go.transform.localPosition = new Vector3(0, 9999999, 0);
            go.transform.localScale = Vector3.one;

            ChatBubbleUI chatBubbleUI = go.AddComponent<ChatBubbleUI>();
            chatBubbleUI.InitView(sid, pos, roleName, icon, content, duration, roleView.transform, camera);
        });
    }

    public static readonly ChatBubbleUIManager Instance = new ChatBubbleUIManager();
}
