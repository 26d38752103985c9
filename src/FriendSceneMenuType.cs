/// <summary>
/// Friend scene tabs; Max equals the four real tabs, and None follows it.
/// </summary>
public enum FriendSceneMenuType 
{
	FriendList,
	AddFriend,
	InviteFriend,
	Recommend,
	Max,
	None
}
