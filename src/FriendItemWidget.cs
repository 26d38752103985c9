using UnityEngine;

/// <summary>
/// A friend's team shown in a mail window (friend or mentee request).
/// </summary>
public class FriendItemWidget : MonoBehaviour
{
	public UILabel labelName;

	public void Set(FriendSchema friend)
	{
		labelName.text = friend.name == FriendSchema.dummyName ? FriendSchema.dummyVisualName : friend.name;
	}
}
