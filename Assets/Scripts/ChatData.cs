using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 聊天界面基础数据
/// </summary>
public class ChatData
{
    ChatChannel m_Channel;
    public ChatChannel Channel
    {
        get { return m_Channel; }
    }

    //聊天信息列表
    List<ChatBaseData> m_chatMsgList;
    public List<ChatBaseData> ChatMsgList
    {
        get { return m_chatMsgList; }
    }

    public ChatData(ChatChannel channel)
    {
        m_Channel = channel;
        //初始化列表
        m_chatMsgList = new List<ChatBaseData>();
    }

    /// <summary>
    /// 清除聊天信息列表
    /// </summary>
    public void ClearChatMsg()
    {
        m_chatMsgList.Clear();
    }
    /// <summary>
    /// 添加聊天信息
    /// </summary>
    public void AddChatMsg(ChatBaseData data)
    {
        m_chatMsgList.Add(data);
    }

	public void RemoveOldChatMsg()
	{
		if (m_chatMsgList.Count > 0)
		{
			m_chatMsgList.RemoveAt(0);
		}
	}

    /// <summary>
    /// 所有聊天信息变为已读
    /// </summary>
    public void ClearUnlookState()
    {
        int num = m_chatMsgList.Count;
        for (int i = 0; i < num; i++)
        {
            m_chatMsgList[i].UpdateLookState(true);
        }
    }

    public int GetUnreadMsgCount()
    {
        int unreadNum = 0;
        for (int i = 0; i < m_chatMsgList.Count; i++)
        {
            if (m_chatMsgList[i].UserInfo.Uid == PlayerModel.Inst.Uid)
            {
                continue;
            }
            if (!m_chatMsgList[i].IsLook)
            {
                unreadNum++;
            }
        }
        return unreadNum;
    }


}
