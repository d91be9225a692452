/*
 * Holds one building's table row. It covers the type and level caps, prerequisite building levels,
 * name, description and art, upgrade costs and animation, and lord EXP and award factors. It also
 * holds output and storage figures, screen offsets for name, bar, harvest and function labels,
 * upgrade camera settings, NPC ids, build speeds, and icon and audio paths. Every field is
 * readonly data with no logic in the class.
 */
using UnityEngine;
using YoukiaCore;

public class BuildingConfig : Config
{
    public readonly int Type;							//建筑类型对应BuildingType enum
    public readonly int[][] LVLimitBuildingType;		//建造上限类型，要求其他建筑的等级
    public readonly int MaxLV;							//建筑满级
    public readonly string Name;						//建筑
    public readonly string Description;					//建筑描述
    public readonly string[] IconAndModel;				//建筑头像和模型
    public readonly long UpgradeResourceCost;			//升级时长
    public readonly int[] UpgradeTimeCost;				//升级资源消耗
    public readonly string UpgradeAnimation;            //升级建筑模型动画
    public readonly int[] Awardcasfactor;
    public readonly int[] LordAddEXP;
    public readonly int StorageHintPercent;
    public readonly int OutputType;
    public readonly int[] OutputRate;
    public readonly int[] StorageLimit;
    public readonly int[] NameShowOffset;
    public readonly int[] ClickNameShowOffset;
    public readonly int[] BarShowOffset;
    public readonly int[] HarvestShowOffset;
    public readonly int[] FunctionShowOffset;
    public readonly int UpgradeViewCameraFOV;
    public readonly int UpgradeViewCameraEulerX;
    public readonly int[] UpgradeViewCameraOffset;
    public readonly int ShowItemScale;
    public readonly string RenderAddress;
    public readonly long[] NPCID;
    public readonly int[] BuildSpeed;
    public readonly string FunctionIconPath;
    public readonly string CircleFunctionAudioPath;
}
