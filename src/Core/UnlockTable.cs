/*
 * Keeps content unlock rules keyed by stage progress and by team level, sorted on every add, and
 * answers whether a feature is still locked or which features unlock at an exact point. The sort
 * order lets each scan stop at the first entry beyond the given progress.
 */
using System;
using System.Collections.Generic;

namespace Core
{
	public class UnlockByStage : ICloneable
	{
		public int stage;
		public int level;
		public int unlockType;

		#region ICloneable implementation

		/// <summary>
		/// Copies all three fields into a new instance.
		/// </summary>
		public object Clone ()
		{
			return new UnlockByStage() { stage = stage, level = level, unlockType = unlockType };
		}

		#endregion
	}
	
	public class UnlockByTeamLevel : ICloneable
	{
		public int level;
		public int unlockType;
		
		#region ICloneable implementation
		
		public object Clone ()
		{
			return new UnlockByTeamLevel() { level = level, unlockType = unlockType };
		}
		
		#endregion
	}
	
	public class UnlockTable : BalanceData
	{
		public readonly List<UnlockByStage> unlockByStage = new List<UnlockByStage>();
		public readonly List<UnlockByTeamLevel> unlockByTeamLevel = new List<UnlockByTeamLevel>();

		public void Add(UnlockByStage data)
		{
			unlockByStage.Add(data);
			// Re-sorting after each insert keeps the ascending stage-then-level order that the
			// early breaks below rely on.
			unlockByStage.Sort((UnlockByStage l, UnlockByStage r) =>
			{
				if (l.stage == r.stage) return l.level.CompareTo(r.level);
				return l.stage.CompareTo(r.stage);
			});
		}

		public void Add(UnlockByTeamLevel data)
		{
			unlockByTeamLevel.Add(data);
			unlockByTeamLevel.Sort((UnlockByTeamLevel l, UnlockByTeamLevel r) =>
			{
				return l.level.CompareTo(r.level);
			});
		}



		/// <summary>
		/// Returns false as soon as any entry reached by the stage progress or the team level names
		/// the type; e.g. with an entry at stage 1 level 5, stage 2 level 1 counts as reached.
		/// </summary>
		public bool IsLocked(UnlockType type, int stage, int level, int teamLevel)
		{
			foreach (UnlockByStage unlock in unlockByStage)
			{
				// 앞 테이블의 최대 정보를 넘어섰나
				if (unlock.stage > stage || (unlock.stage == stage && unlock.level > level)) {
					break;
				}

				if ((int)type == unlock.unlockType)
					return false;
			}

			foreach (UnlockByTeamLevel unlock in unlockByTeamLevel)
			{
				// 앞 테이블의 최대 정보를 넘어섰나
				if (unlock.level > teamLevel) {
					break;
				}
				
				if ((int)type == unlock.unlockType)
					return false;
			}

			return true;
		}


		/// <summary>
		/// 팀레벨에 의한 언락
		/// </summary>
		public bool FindUnlockByTeamLevel(int level, List<int> results)
		{
			bool found = false;

			foreach (UnlockByTeamLevel unlock in unlockByTeamLevel)
			{
				// 앞 테이블의 최대 정보를 넘어섰다면
				if (unlock.level > level) {
					break;
				}
				
				// 같은 테이블 정보를 찾았다면
				if (unlock.level == level) {
					results.Add(unlock.unlockType);
					found = true;
				}
			}
			
			return found;
		}

		/// <summary>
		/// 스테이지 최대 레벨에 의한 언락
		/// </summary>
		public bool FindUnlockByStage(int stage, int level, List<int> results)
		{
			bool found = false;

			foreach (UnlockByStage unlock in unlockByStage)
			{
				// 앞 테이블의 최대 정보를 넘어섰다면
				if (unlock.stage >= stage && unlock.level > level) {
					break;
				}

				// 같은 테이블 정보를 찾았다면
				if (unlock.stage == stage && unlock.level == level) {
					results.Add(unlock.unlockType);
					found = true;
				}
			}

			return found;
		}
	}
}
