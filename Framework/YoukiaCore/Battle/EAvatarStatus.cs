namespace YoukiaCore.Battle
{
    /// <summary>
    /// 角色身上的表现状态位，和 ERoleStatus 同一掩码（Avatar.StatusCheck），占其空出的位
    /// </summary>
    public static class EAvatarStatus
    {
        /// <summary>回合开始的入场阶段</summary>
        public const uint RoundStart = 1 << 3;
    }
}
