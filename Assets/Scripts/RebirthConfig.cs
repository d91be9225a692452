/*
 * Rebirth cost and the level and stage required to rise.
 */
using YoukiaCore;
using UnityEngine;

public class RebirthConfig : Config
{
	public readonly int cost;

	public readonly int riseStageReqLv;

	public readonly int riseStageReqStage;
}
