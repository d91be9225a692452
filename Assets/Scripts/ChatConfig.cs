/*
 * Read-only chat limits: record and player counts, block list size, cooldowns for world, cross,
 * country, union and private chat, audio settings and world chat cost.
 */
using YoukiaCore;

public class ChatConfig : Config
{
    public readonly int worldRecordNum;

    public readonly int audioMaxLength;

    public readonly int privateChatPlayerNum;

    public readonly int privateChatRecordNum;

    public readonly int blackNum;

    public readonly int worldCD;

    public readonly int crossCD;

    public readonly int countryCD;

    public readonly int unionCD;

    public readonly int privateCD;

    public readonly int audioQuality;

    public readonly int worldChatCost;
}
