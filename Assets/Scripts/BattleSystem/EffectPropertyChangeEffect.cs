/*
 * Swaps in a modified copy of one effect config for a role while this effect lasts. OnEffectStart
 * looks up the config by TargetEffectId in the role's SuperSkill behavior and deep-copies it. It
 * applies each property, operator and value triple to the copy, then registers the copy in the
 * role's ReplaceEffectsConfigs under the original id; OnEffectEnd removes that entry. Only the
 * copy is changed, and when no config is found nothing is registered or removed.
 */
using YoukiaCore;
namespace BattleSystem{
	public class EffectPropertyChangeEffect:BattleEffect {
		public long TargetEffectId;
		public string [] EffectProperties;
		public string [] ChangeValues;
		public string [] Operators;
		private BattleEffectConfig _targetEffectConfig;
		private YoukiaCore.VaryingExtension _ex;
	public override void SetData(params object [] args) {
	base.SetData (args);
	var config = (EffectPropertyChangeEffectConfig)args[0];
	TargetEffectId = config.TargetEffectId;
	// The three fields are parallel '^'-separated lists, where index i of each forms one change;
	// the assert reports a config whose list lengths differ.
	EffectProperties = config.EffectProperties.Split('^');
	ChangeValues = config.ChangeValues.Split('^');
	Operators = config.Operators.Split('^');
	_ex = config.VaryingExtension;
	YoukiaCore.Log.Assert(EffectProperties.Length == ChangeValues.Length &&
						 ChangeValues.Length == Operators.Length,
						  "修改的属性名称数量(EffectProperties)属性值数量(ChangeValues)是否加算数量（Operators）不一致！ id : " + config.id);
	}
		public EffectPropertyChangeEffect(long id) : base(id) {
		}

		public EffectPropertyChangeEffect () {
		}

	public override void OnEffectStart(Avatar target)
	{
	base.OnEffectStart(target);
	var role=(BattleRole)target;
	_targetEffectConfig = (role.BattleBehaviors[EBehaviorType.SuperSkill]as BattleBehavior).GetEffectById (TargetEffectId);
	VaryingExtension ex = (role.BattleBehaviors[EBehaviorType.SuperSkill]as BattleBehavior).Config.VaryingExtension;
	if(_targetEffectConfig!=null){
	var config=ConfigUtils.DeepCopy<BattleEffectConfig> (_targetEffectConfig);
	for (int i = 0; i < EffectProperties.Length; i++)
	{
	var originValue = ConfigUtils.GetConfigValue(config,EffectProperties[i]);
	// Enum.Parse throws when Operators[i] names no OperatorCode member.
	var opeRator = System.Enum.Parse(typeof(ConfigUtils.OperatorCode),Operators[i]);
	object changeValue;
	// For the Wave operator the SuperSkill behavior's VaryingExtension is used when it has one;
	// every other case uses this effect's own _ex. The value is parsed to the runtime type of the
	// property's current value.
	if (ex!=null&&opeRator is ConfigUtils.OperatorCode &&(ConfigUtils.OperatorCode)opeRator == ConfigUtils.OperatorCode.Wave)
		changeValue = YoukiaCore.ConfigManager.ParseConfigField(config,ChangeValues[i],originValue.GetType(),ex);
		else
	changeValue=YoukiaCore.ConfigManager.ParseConfigField(config,ChangeValues[i],originValue.GetType(),_ex);
	if (opeRator is ConfigUtils.OperatorCode)
	ConfigUtils.SetConfigValue(config, EffectProperties[i], ConfigUtils.ConfigOperator(originValue, changeValue, (ConfigUtils.OperatorCode)opeRator));
	}
	role.ReplaceEffectsConfigs.Add(_targetEffectConfig.id,config);
	}
	}
	public override void OnEffectEnd (Avatar target)
	{
		base.OnEffectEnd (target);
	var role=(BattleRole)target;
	if(_targetEffectConfig!=null){
	role.ReplaceEffectsConfigs.Remove(_targetEffectConfig.id);
	}
	}
}
}
