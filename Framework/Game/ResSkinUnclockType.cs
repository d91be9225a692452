public enum ResSkinUnclockType
{
    // 0 为默认皮肤（ResSkinConfig.IsDefaultSkin、ResSkinModel.GetConfig 把 unclock[0] == 0 当默认）
    Default,
    /// <summary>
    /// By order: Prop 1, Cost 2, Other 3, VipLv 4, UserLv 5.
    /// </summary>
    Prop,
    Cost,
    Other,
    VipLv,
    UserLv
}
