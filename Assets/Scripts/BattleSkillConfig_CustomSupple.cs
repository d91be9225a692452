/*
 * Turns a bullet-skill config into a runtime BulletSkill and defines bullet config variants, each
 * naming the effect class it pairs with. GetObject creates a fresh skill and hands it to SetData.
 * SetData can also refill an existing skill. Each bullet config subclass only adds tuning fields
 * and overrides GetEffectType.
 */
using YoukiaCore;
using BattleSystem;
using System.Collections.Generic;

public class BulletSkillConfig : BattleSkillConfig
{
	[ConfigComment("子弹列表")]
	public readonly List<BulletConfig> Bullets;

	public override BattleSkill GetObject()
	{
		BulletSkill data = new BulletSkill();

		SetData(data);

		return data;
	}

	/// <summary>
	/// The argument must be a BulletSkill, or the cast throws InvalidCastException. The skill's
	/// bullet list is cleared before refilling, so calling this again on a reused skill replaces
	/// its bullets rather than appending duplicates. An empty Bullets list leaves the skill with no
	/// bullets.
	/// </summary>
	public override void SetData(BattleSkill battleSkill)
	{
		BulletSkill skill = (BulletSkill)battleSkill;

		skill.SetConfig(this);

		skill.Bullets.Clear();
		for (int i = 0; i < Bullets.Count; i++)
		{
			// Each bullet config builds its own new object, so the skill gets one runtime bullet
			// per config entry, in config order.
			skill.Bullets.Add(Bullets[i].GetObject());
		}
	}
}

[System.Serializable]
public class PunctureBulletConfig : BulletConfig
{
	[ConfigComment("最大持续时间")]
	public readonly double TimeOut;
	/// <summary>
	/// Tells the BulletConfig base which effect class this config pairs with.
	/// </summary>
	protected override System.Type GetEffectType()
	{
		return typeof(PunctureBullet);
	}
}

[System.Serializable]
public class TrackBulletConfig : BulletConfig
{
	[ConfigComment("是否实时追踪目标")]
	public readonly bool IsTrack = true;
	[ConfigComment("子弹相对于释放者的位置偏移量（格式为：x+y+z），默认为(0+0+0)")]
	public readonly double[] Offset = new double[3];
	[ConfigComment("是否以抛物线轨迹运动")]
	public readonly bool ParabolicEnable;
	[ConfigComment("抛物线入射角，取值范围：[0,90)")]
	public readonly double Angle;
	[ConfigComment("是否按最大持续时间决定子弹飞行速度")]
	public readonly bool IsFlyByTimeout;
	protected override System.Type GetEffectType()
	{
		return typeof(TrackBullet);
	}
}

[System.Serializable]
public class ChainBulletConfig : BulletConfig
{
	[ConfigComment("跳跃距离")]
	public readonly double JumpDistance = 8.0;
	[ConfigComment("跳跃间隔")]
	public readonly double JumpInterval;
	[ConfigComment("是否飞回原点")]
	public readonly bool IsBack;
	[ConfigComment("是否跟随子弹")]
	public readonly bool IsFollow;

	protected override System.Type GetEffectType()
	{
		return typeof(ChainBullet);
	}
}

[System.Serializable]
public class FrozenOrbBulletConfig : BulletConfig
{
	[ConfigComment("次级子弹列表")]
	public readonly BulletConfig SubBullet;
	protected override System.Type GetEffectType()
	{
		return typeof(FrozenOrbBullet);
	}
}
