/*
 * Mount record built on ItemConfig, so it carries every item column plus mount skills, model, base
 * attack and move speeds with their formation growth values, socket count, a display flag, model Y
 * rotation and a level limit.
 */
using System;
using YoukiaCore;

[Config(ConfigPath.DYNAMIC_RELEASECONFIG_PATH, "配置员庚", false)]

public class MountConfig : ItemConfig
{
    public readonly Int64[] skills;           //mount_skill_
    public readonly string model;           //model_ro_Role/ma/ma_hong
    public readonly Int32 originalAttackSpeed;//buff_type_2_value_1_int Speed
    public readonly Int32 originalMoveSpeed;  //augment_mount_value_int  Speed
    public readonly float AttackSpeedGrowUpValue;//阵法影响攻击速度
    public readonly float MoveSpeedGrowUpValue;//阵法影响移动速度
    public readonly Int32 PartCount;            //可镶嵌的孔数
    public readonly Boolean IsNeedShow;        //是否显示模型
    public readonly float RotationY;
    public readonly Int32 limitLevel;
}
