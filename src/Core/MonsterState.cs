using UnityEngine;

namespace Core {
	/// <summary>
	/// 몬스터의 상태
	/// </summary>
	public class MonsterState {

		public int m_type;
		public Monster m_body;
		public Monster m_invoker;
		public int m_keepTick;

		public MonsterState() {
		}

		public void init(int type, Monster body, Monster invoker, int keepTick) {
			m_type = type;
			m_body = body;
			m_invoker = invoker;
			m_keepTick = keepTick;

			start();
		}

		private void start() {

		}

		public void end() {
			
		}

		/// <summary>
		/// 몬스터 사망 시까지 지속되는 경우에는 항상 True를 반환해야 함
		/// </summary>
		/// <returns>몬스터의 상태가 지속되는가</returns>
		public bool update() {
			if(m_keepTick == -1) {
				return true;
			} else if(m_keepTick > 0) {
				m_keepTick--;
				if(m_keepTick <= 0) {
					return false;
				}
			}

			return true;
		}

		public int getType() {
			return m_type;
		}

		public Monster getInvoker() {
			return m_invoker;
		}
	}
}
