using YoukiaCore;
using UnityEngine;

	/// <summary>
	/// 开启战斗时长
	/// </summary>
  public  class MapTownOpenFightTimeConfig:Config
{
	/// <summary>
	/// 所需时间
	/// </summary>
	[ConfigComment("所需时间")]
	public readonly long time;

	/// <summary>
	/// 城池等级
	/// </summary>
	[ConfigComment("城池等级")]
	public readonly int cityLv;
}
