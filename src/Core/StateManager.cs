/*
 * Keeps a monster's active states as a list of MonsterState entries, mirrored by the bit mask
 * m_stateFlag, where each state's type is a set of bits. addState checks the exclusivity rules,
 * records the state, sets its bits and notifies the body's protocol and brain. Each removal path
 * (removeState, removeAllAbnormalState and expiry in update) clears the bits with XOR and sends
 * matching removal notifications. init must supply the body before any state is added.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Core {
	public class StateManager {

		Monster m_body = null;
		List<MonsterState> m_states = new List<MonsterState>();
		/// <summary>
		/// Holds the OR of the types of all states in m_states. XOR on removal clears those bits
		/// because they were set when the state was added.
		/// </summary>
		int m_stateFlag = 0;

		public StateManager() {
		}

		public void init(Monster body) {
			m_body = body;
		}

		public void clearAll() {
			// Iterates a copy because removeState removes entries from m_states.
			MonsterState[] stateArr = m_states.ToArray();
			for(int i=0; i<stateArr.Length; i++) {
				removeState(stateArr[i].getType());
			}

			m_states.Clear();
		}

		/// <summary>
		/// True only when every bit of type is set.
		/// </summary>
		public bool checkState(int type) {
			if((m_stateFlag & type) == type) {
				return true;
			}

			return false;
		}

		public bool canAddState(int type) {
			if(checkState(type) != false) {	// cond1 : 상태가 이미 부여된 상태라면 부여 불가
				return false;
			}

			// cond2 : 높은 passive 상태가 1개 부여되어 있는 상태에서 다른 높은 passive가 부여 불가
			if((type & 15) > 0 && (m_stateFlag & 15) > 0) {
				return false;
			}

			// cond3 : 낮은 passive 상태가 1개 부여되어 있는 상태에서 다른 낮은 passive 부여 불가
			if((type & 48) > 0 && (m_stateFlag & 48) > 0) {
				return false;
			}

			// cond4 : 무시 상태가 부여되어 있는 상태에서는 무시 상태 하나 더 부여 불가
			if((type & 256) > 0 && (m_stateFlag & 256) > 0) {
				return false;
			}

			return true;
		}

		public bool addState(int eventId, int type, Monster invoker, int keepTick) {
			if(canAddState(type) == false) {
				return false;
			}

			MonsterState state = new MonsterState();
			state.init(type, m_body, invoker, keepTick);
			m_states.Add(state);
			m_stateFlag |= type;
			m_body.getProtocol().onMonsterStateAdd(eventId, m_body, type, keepTick, invoker);
			m_body.getBrain().onStateAdded(type, invoker);

			return true;
		}

		public void removeState(int type) { 
			if(checkState(type) == false) {
				return;
			}

			// Removes only the first state whose type matches exactly; the loop breaks right after
			// Remove, so enumeration does not continue over the changed list.
			foreach(var state in m_states) {
				if(state.getType() == type) {
					state.end();
					m_stateFlag ^= type;
					m_body.getProtocol().onMonsterStateRemove(m_body, type);
					m_body.getBrain().onStateRemoved(type);
					m_states.Remove(state);
					break;
				}
			}
		}

		public void removeAllAbnormalState() {
			MonsterState[] stateArr = m_states.ToArray();

			foreach(var state in stateArr) {
				if((state.getType() & (int)MonsterStateType.AllAbnormalState) > 0) {
					state.end();
					m_stateFlag ^= state.getType();
					m_body.getProtocol().onMonsterStateRemove(m_body, state.getType());
					m_body.getBrain().onStateRemoved(state.getType());
					m_states.Remove(state);
				}
			}
		}

		public MonsterState getState(int type) {
			// Unlike checkState, this early-out needs only one bit of type to be set; the match in
			// the loop must then be exact.
			if((m_stateFlag & type) == 0) {
				return null;
			}

			foreach(var state in m_states) {
				if(state.getType() == type) {
					return state;
				}
			}

			return null;
		}

		public Monster getStateInvoker(int type) {
			if((m_stateFlag & type) == 0) {
				return null;
			}

			foreach(var state in m_states) {
				if(state.getType() == type) {
					return state.getInvoker();
				}
			}

			return null;
		}

		public void update() {
			// Each tick, every state counts down. keepTick -1 or 0 never expires, and a positive
			// value expires when it reaches zero. Example: keepTick 3 survives two updates and is
			// removed on the third. A copy is iterated so removal can happen mid-loop.
			MonsterState[] stateArr = m_states.ToArray();
			foreach(var state in stateArr) {
				if(state.update() == false) {
					m_stateFlag ^= state.getType();
					state.end();
					m_body.getProtocol().onMonsterStateRemove(m_body, state.getType());
					m_body.getBrain().onStateRemoved(state.getType());
					m_states.Remove(state);
				}
			}
		}
	}
}
