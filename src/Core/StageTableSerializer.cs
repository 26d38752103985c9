using System.Collections.Generic;

namespace Core
{
	/// <summary>
	/// Reads StageTable.json.
	/// </summary>
	public class StageTableSerializer : BalanceDataSerializer<StageTable>
	{
		public override string fileName {
			get { return "StageTable"; }
		}

		/// <summary>
		/// A stage's id is its key in the stage map.
		/// </summary>
		protected override void onLoaded(StageTable data)
		{
			foreach (KeyValuePair<string, StageInfo> pair in data.stageMap) {
				pair.Value.stageId = pair.Key.ToInt();
			}
		}
	}
}
