using UnityEngine;

public enum MountEquipPart
{
    Helmet = 1,//头盔
    Rein = 2,//缰绳 
    Shoe = 3,//马具
    Whip = 4,//马鞭
    Saddle = 5,//鞍鞯
    Armour = 6,//甲具
    /// <summary>
    /// end is 7, one past Armour 6, and the parts run 1 to 6.
    /// </summary>
    end,
}
