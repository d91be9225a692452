/*
 * Declares per-role battle settings loaded as configuration, each field labelled by a
 * ConfigCommentAttribute. The initializers give defaults: move speed 8, maximum attack range 5,
 * aggro 100, collision weight 10, collision radius 0.9 and the Near position type.
 */
using YoukiaCore;


namespace BattleSystem
{
	public class BattleRoleConfig:Config{
    [ConfigCommentAttribute("名称")]
    public readonly string Name;
    [ConfigCommentAttribute("普通攻击")]
    public readonly BattleBehaviorConfig Attack;
    [ConfigCommentAttribute("全局效果")]
    public readonly BattleEffectConfig[] GlobalEffects;
    [ConfigCommentAttribute("移动速度")]
    public readonly double MoveSpeed = 8;
    /// <summary>
    /// Has no initializer, so it starts at 0. Together with AttackMaxRange it bounds the attack
    /// distance.
    /// </summary>
    [ConfigCommentAttribute("最小攻击范围")]
    public readonly double AttackMinRange;
    [ConfigCommentAttribute("最大攻击范围")]
    public readonly double AttackMaxRange = 5;
    [ConfigCommentAttribute("是否能触发单挑")]
    public readonly bool IsCanDuel;
    [ConfigCommentAttribute("仇恨值")]
    public readonly double Aggro = 100;
    [ConfigCommentAttribute("击中回复怒气")]
    public readonly double AtkRage;
    [ConfigCommentAttribute("受击回复怒气")]
    public readonly double BeHitRage;
    [ConfigCommentAttribute("碰撞权重")]
    public readonly double CollisionWeight = 10;
    [ConfigCommentAttribute("碰撞半径")]
    public readonly double CollisionRadius = 0.9;
    [ConfigCommentAttribute("站位类型")]
    public readonly ERolePosType PostitionType=ERolePosType.Near;
		}
}
