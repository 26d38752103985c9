namespace Core
{
	public static class MonsterRoleTypeUtil
	{
		/// <summary>
		/// Whether a monster of roleType meets a role requirement or limit. ConditionNone and None
		/// let every role pass; any other limit asks for that role.
		/// </summary>
		public static bool isCompatible(this MonsterRoleType roleType, MonsterRoleType limitRoleType)
		{
			if (limitRoleType == MonsterRoleType.ConditionNone || limitRoleType == MonsterRoleType.None) {
				return true;
			}

			return roleType == limitRoleType;
		}
	}
}
