namespace net.youkia.game
{
    /// <summary>
    /// 音效表（AudioConfig）的编号
    /// </summary>
    public static class EnumAudioConfigID
    {
        /// <summary>
        /// 商店购买成功（同 ShopMallItem、MysteriousShopView 购买后播放的 30）
        /// </summary>
        public const long AudioConfig_UI4 = 30;
    }
}
