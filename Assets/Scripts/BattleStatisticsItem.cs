/*
 * Fills one statistics row: looks up the row's text fields under "Content" on every call and
 * writes the unit's name and six numeric values into them. The name is coloured red when the unit
 * is not on the viewer's side, using the same camp and fight-type rule the window uses to split
 * its lists.
 */
using UnityEngine;
using UnityEngine.UI;
using YoukiaUnity.App;

public class BattleStatisticsItem:MonoSwitch {
	
	private Transform m_Transform;

	public void InitItem(BattleReportStatisticsWindow.BattleStatisticsData data, BattleReportData m_BattleReportData)
	{
		m_Transform = transform;

		var name = m_Transform.Find("Content/name").GetComponent<Text>();
		var normalHurt = m_Transform.Find("Content/normalHurt").GetComponent<Text>();
		var skillHurt = m_Transform.Find("Content/skillHurt").GetComponent<Text>();
		var health = m_Transform.Find("Content/health").GetComponent<Text>();
		var hitHurt = m_Transform.Find("Content/hitHurt").GetComponent<Text>();
		var hurtSoldierCount = m_Transform.Find("Content/hurtSoldierCount").GetComponent<Text>();
		var deadSoldierCount = m_Transform.Find("Content/deadSoldierCount").GetComponent<Text>();

		// For an Attack report the attacker camp is the viewer's side, and for a Defence report
		// the defender camp is. If FightType is neither, name.text is not written, so a recycled
		// row keeps its previous name.
		if (BattleReportData.EFightType.Attack == m_BattleReportData.FightType)
		{
			if ((int)EBattleCamp.BATTLE_CAMP_ATTACKER == data.camp)
			{
				name.text = data.name;
			}
			else
			{
				name.text = ColorTools.HandlerTextAddColor(Color.red, data.name);
			}
		}
		else if (BattleReportData.EFightType.Defence == m_BattleReportData.FightType)
		{
			if ((int)EBattleCamp.BATTLE_CAMP_DEFENDER == data.camp)
			{
				name.text = data.name;
			}
			else
			{
				name.text = ColorTools.HandlerTextAddColor(Color.red, data.name);
			}
		}
		// The numbers are written with plain ToString, so 12345 shows as "12345" with no grouping
		// or formatting.
		normalHurt.text = data.normalHurt.ToString();
		skillHurt.text = data.skillHurt.ToString();
		health.text = data.health.ToString();
		hitHurt.text = data.hitHurt.ToString();
		hurtSoldierCount.text = data.hurtSoldierCount.ToString();
		deadSoldierCount.text = data.deadSoldierCount.ToString();
	}


}
