namespace YoukiaUnity
{
    // MakeOrPromoteWeapon _Type: 0 make, 1 quick make.
    public enum SpeedUpType
    {
        /// <summary>
        /// By order, General 0 is make and Fast 1 is quick make.
        /// </summary>
        General,
        Fast
    }
}
