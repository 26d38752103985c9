using System.Collections.Generic;

namespace Core
{
	/// <summary>
	/// Reads AchievementTable.json.
	/// </summary>
	public class AchievementSerializer : BalanceDataSerializer<AchievementTable>
	{
		public override string fileName {
			get { return "AchievementTable"; }
		}

		/// <summary>
		/// An achievement's id is its key in the achievement map.
		/// </summary>
		protected override void onLoaded(AchievementTable data)
		{
			foreach (KeyValuePair<string, AchievementInfo> pair in data.achievementMap) {
				pair.Value.id = pair.Key.ToInt();
			}
		}
	}
}
