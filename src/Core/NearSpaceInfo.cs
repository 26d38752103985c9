/*
 * Pairs an index with a direction; idx -1 means no index has been assigned.
 */
using UnityEngine;

namespace Core {
	public class NearSpaceInfo {
		public int idx;
		public Vec2 dir;
		
		public NearSpaceInfo() {
			idx = -1;
		}
	}
}
