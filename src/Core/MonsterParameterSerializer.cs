using System.Collections.Generic;

namespace Core
{
	/// <summary>
	/// Reads MonsterParameter.json.
	/// </summary>
	public class MonsterParameterSerializer : BalanceDataSerializer<MonsterParameter>
	{
		public override string fileName {
			get { return "MonsterParameter"; }
		}

		/// <summary>
		/// A race's type is its key in the race map.
		/// </summary>
		protected override void onLoaded(MonsterParameter data)
		{
			foreach (KeyValuePair<string, MonsterRaceInfo> pair in data.raceInfoMap) {
				pair.Value.type = pair.Key.ToInt();
			}
		}
	}
}
