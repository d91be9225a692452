/*
 * Rewrites a live skill's config while this effect lasts. OnEffectStart finds the skill by
 * TargetSkillId in the role's SuperSkill behavior, deep-copies its config and applies each
 * property, operator and value triple to the copy through reflection. It then keeps the original
 * config and pushes the copy into the skill with SetData; OnEffectEnd pushes the kept original
 * back. When no skill is found, both steps do nothing.
 */
using YoukiaCore;
namespace BattleSystem{
	public class SkillPropertyChangeEffect:BattleEffect {
		public long TargetSkillId;
		public string [] SkillProperties;
		public string [] ChangeValues;
		public string [] Operators;
		private BattleSkill _targetSkill;
		private BattleSkillConfig _originConfig;
		private VaryingExtension _ex;
	public override void SetData(params object [] args) {
	base.SetData (args);
	var config = (SkillPropertyChangeEffectConfig)args[0];
	TargetSkillId=config.TargetSkillId;
	// Parallel '^'-separated lists, where index i of each describes one change; the assert flags a
	// config whose list lengths differ.
	SkillProperties = config.SkillProperties.Split('^');
	ChangeValues = config.ChangeValues.Split('^');
	Operators=config.Operators.Split('^');
	_ex = config.VaryingExtension;
	YoukiaCore.Log.Assert (SkillProperties.Length == ChangeValues.Length && ChangeValues.Length == Operators.Length, "修改的属性名称数量(EffectProperties)属性值数量(ChangeValues)是否加算数量（Operators）不一致！ id : " + config.id);

	}
		public SkillPropertyChangeEffect(long id) : base(id) {
		}

		public SkillPropertyChangeEffect () {

		}
	public override void OnEffectStart(Avatar target)
	{
	base.OnEffectStart (target);
	var role=(BattleRole)target;
	_targetSkill = (role.BattleBehaviors[EBehaviorType.SuperSkill]as BattleBehavior).GetSkillById (TargetSkillId);
	VaryingExtension ex = (role.BattleBehaviors[EBehaviorType.SuperSkill]as BattleBehavior).Config.VaryingExtension;
	if(_targetSkill!=null){
	var config = ConfigUtils.DeepCopy<BattleSkillConfig> (_targetSkill.Config);
	for (int i = 0; i < SkillProperties.Length; i++)
	{
	// Properties are looked up as fields by name; GetField returns null for a name that is not a
	// public field, and GetValue then throws.
	var originValue = config.GetType().GetField(SkillProperties[i]).GetValue(config);
	var opeRator = System.Enum.Parse(typeof(YoukiaCore.ConfigUtils.OperatorCode),Operators[i]);
	object changeValue;
	// Wave uses the SuperSkill behavior's VaryingExtension when present; everything else uses this
	// effect's _ex.
	if (ex!=null&&opeRator is ConfigUtils.OperatorCode &&(ConfigUtils.OperatorCode)opeRator == ConfigUtils.OperatorCode.Wave)
		changeValue = YoukiaCore.ConfigManager.ParseConfigField(config,ChangeValues[i],originValue.GetType(),ex);
		else
	changeValue=YoukiaCore.ConfigManager.ParseConfigField(config,ChangeValues[i],originValue.GetType(),_ex);
	if(opeRator is ConfigUtils.OperatorCode)
	ConfigUtils.SetConfigValue(config,SkillProperties[i],ConfigUtils.ConfigOperator(originValue,changeValue,(ConfigUtils.OperatorCode)opeRator));
	}
	// The original must be saved before config.SetData installs the copy on the skill, because
	// OnEffectEnd restores from this reference.
	_originConfig = _targetSkill.Config;
	config.SetData(_targetSkill);
	}
	}
	public override void OnEffectEnd (Avatar target)
	{
		base.OnEffectEnd (target);
	if(_targetSkill!=null){
	_originConfig.SetData(_targetSkill);
	}
	}

}
}
