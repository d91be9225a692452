/// <summary>
/// 奖励数据的格式：PlayerModel.ParseAward 的 type（2：道具列表，活动领奖的回复即此格式）
/// </summary>
public static class YoukiaExtend
{
    public static class PrefixType
    {
        /// <summary>
        /// Same number 2 as ItemLimitType.LimitType_Mail, but a separate constant.
        /// </summary>
        public const int Item = 2;
    }
}
