namespace Core
{
	/// <summary>
	/// Reads UnlockTable.json.
	/// </summary>
	public class UnlockTableSerializer : BalanceDataSerializer<UnlockTable>
	{
		public override string fileName {
			get { return "UnlockTable"; }
		}

		/// <summary>
		/// The unlock lists are put back through Add, which keeps them in the order the unlock
		/// scans rely on, whatever the file's order.
		/// </summary>
		protected override void onLoaded(UnlockTable data)
		{
			UnlockByStage[] byStage = data.unlockByStage.ToArray();
			UnlockByTeamLevel[] byTeamLevel = data.unlockByTeamLevel.ToArray();
			data.unlockByStage.Clear();
			data.unlockByTeamLevel.Clear();

			foreach (UnlockByStage unlock in byStage) {
				data.Add(unlock);
			}
			foreach (UnlockByTeamLevel unlock in byTeamLevel) {
				data.Add(unlock);
			}
		}
	}
}
