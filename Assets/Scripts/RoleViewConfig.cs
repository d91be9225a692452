/*
 * View record for a battle unit. It holds the name, whether the unit is a hero model or a soldier
 * sprite, hero range type and sex, model path, mount id, scale, hit and death animations, battle
 * visibility, a rotation correction and a default animation. Initializers set a scale of 1, a zero
 * three-axis rotation and "idle" as starting values.
 */
using YoukiaCore;
using System;

[Config( ConfigPath.DYNAMIC_RELEASECONFIG_PATH, "配置员庚", false )]
public class RoleViewConfig : Config
{
    [ConfigComment("角色名称")]
    public readonly string name;
    /// <summary>
    /// 模型类型: 0.武将(模型)  1.士兵(面片)
    /// </summary>
    [ConfigComment("模型类型:0.武将(模型) 1.士兵(面片)")]
    public readonly int modelType;
    /// <summary>
    /// 武将类型（仅当模型类型为0时有效）: 0.近战 1.远程
    /// </summary>
    [ConfigComment("武将类型（仅当模型类型为0时有效）:0.近战 1.远程")]
    public readonly int chiefType;
    /// <summary>
    /// 武将性别（仅当模型类型为0时有效）: 0.男 1.女
    /// </summary>
    [ConfigComment("武将性别（仅当模型类型为0时有效）:0.男 1.女")]
    public readonly int sex;
    [ConfigComment("模型资源")]
    public readonly string modelPath;
    [ConfigComment("坐骑模型id")]
    public readonly Int64 mountId;
    [ConfigComment("缩放倍率")]
    public readonly float scale = 1f;
    public readonly string beHitAnim;
    public readonly string deathAnim;
    [ConfigComment("战斗中是否可见（0 不可见，1 可见）")]
    public readonly int visible;
    /// <summary>
    /// Only a stored 1 reads as visible; 0 or any other number reads as hidden.
    /// </summary>
    public bool Visible
    {
        get { return 1 == visible; }
	}

    [ConfigComment("模型旋转修正")]
    public readonly float[] rotation = new float[3];
    [ConfigComment("受击位置定义(默认动画)")]
    public readonly string defaultAnim = "idle";
}
