namespace Core
{
	/// <summary>
	/// Per-rank limits for a mentee leaving a mentor.
	/// </summary>
	public class MenteeDismissGracePeriodInfo
	{
		public int maxLevel;		// 해당 제자랭크에서, 제자가 스스로 졸업할 수 있는 최대 레벨.
		public int gracePeriod;		// 해당 제자랭크에서, 사부와의 연락처를 삭제한 이후 유예 기간.

        public MenteeDismissGracePeriodInfo()
        {

        }
	};
}
