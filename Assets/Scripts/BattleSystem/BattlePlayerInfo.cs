namespace BattleSystem
{
	/// <summary>
	/// 斗尔战中使用的玩家信息
	/// </summary>
	public class BattlePlayerInfo
	{
		/// <summary>
		/// 阵营
		/// </summary>
		public int Camp;
		/// <summary>
		/// 玩家名称
		/// </summary>
		public string PlayerName;
		/// <summary>
		/// 玩家等级
		/// </summary>
		public int PlayerLv;
		/// <summary>
		/// 玩家战力
		/// </summary>
		public int PlayerPower;

		public BattlePlayerInfo() {}
		/// <summary>
		/// Parameters share the field names, so this. is needed to assign the fields.
		/// </summary>
		public BattlePlayerInfo(int Camp, string PlayerName, int PlayerLv, int PlayerPower)
		{
			this.Camp = Camp;
			this.PlayerLv = PlayerLv;
			this.PlayerName = PlayerName;
			this.PlayerPower = PlayerPower;
		}
	}
}
