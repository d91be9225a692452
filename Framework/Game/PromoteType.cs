namespace YoukiaUnity
{
    // MakeOrPromoteWeapon _CreateType: 0 make, 1 promote.
    public enum PromoteType
    {
        /// <summary>
        /// By order, ByWeapon 0 is make and ByWeaponItem 1 is promote.
        /// </summary>
        ByWeapon,
        ByWeaponItem
    }
}
