namespace Core
{
	/// <summary>
	/// How a race fights. The eight real types count up from 0 to DummyNum; None (-1) is no type.
	/// </summary>
	public enum MonsterBattleType
	{
		None = -1,
		Dealer_Physical_Melee = 0,
		Dealer_Physical_Range,
		Dealer_Magic,
		Tanker_Physical,
		Tanker_Magic,
		Supporter_Physical_Melee,
		Supporter_Physical_Range,
		Supporter_Magic,
		DummyNum,
		MaxCount
	}
}
