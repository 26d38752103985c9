using System.Collections.Generic;

namespace Core
{
	/// <summary>
	/// Reads SkillTable.json.
	/// </summary>
	public class SkillTableSerializer : BalanceDataSerializer<SkillTable>
	{
		public override string fileName {
			get { return "SkillTable"; }
		}

		/// <summary>
		/// A skill's type is its key in the skill map.
		/// </summary>
		protected override void onLoaded(SkillTable data)
		{
			foreach (KeyValuePair<string, SkillInfo> pair in data.skillMap) {
				pair.Value.type = pair.Key.ToInt();
			}
		}
	}
}
