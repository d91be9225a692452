using System;
using UnityEngine;
using YoukiaCore;
using UnityEngine.UI;
using YoukiaUnity.GUI.AorUI.Components;

/// <summary>
/// 建筑物体显示类型
/// </summary>
public class MajorCityBuildingItemData
{
    /// <summary>
    /// 建筑实例化用名称
    /// </summary>
    public Int64 BuildingAreaSID;
	/// <summary>
	/// 建筑信息
	/// </summary>
	public BuildingAreaItemData BuildingAreaItemData;
    /// <summary>
    /// 建筑与碰撞体中心的参照对齐
    /// </summary>
    public Transform BuildingPosReferCollider;
    /// <summary>
    /// 显示浮动项
    /// </summary>
    public FloatingItemHandler ShowFloatingItem;
    /// <summary>
    /// 建筑物体显示
    /// </summary>
	public MainGameBuildingShowItem BuildingShowItem;
    /// <summary>
    /// 建筑物体显示容器
    /// </summary>
    public Transform BuildingParentShowModel;
    /// <summary>
    /// 建筑物体资源显示容器
    /// </summary>
    public Transform BuildingResourceShowModel;
	/// <summary>
	/// 建筑内部加载路径
	/// </summary>
	public string BuildingOnLoadingPath;
    /// <summary>
    /// 建筑解锁特效
    /// </summary>
    public GameObject BuildingShowUnlockEffect;
    /// <summary>
    /// 建筑锁定特效
    /// </summary>
    public GameObject BuildingShowLockEffect;
    /// <summary>
    /// 可收获状态
    /// </summary>
    public GameObject ResourceBuildingNormalState;
    /// <summary>
    /// 可收获满状态
    /// </summary>
    public GameObject ResourceBuildingFullState;
	/// <summary>
	/// 升级动画展示容器
	/// </summary>
	public GameObject UpgradeAnimationModel;
	/// <summary>
	/// 建筑物自身特效
	/// </summary>
	public GameObject SelfEffect;
}
