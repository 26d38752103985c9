/*
 * Button that registers with its target on Start and, when clicked, pages forward if next is set
 * or back otherwise.
 */
using UnityEngine;

public class MoveScrollBtn : MonoBehaviour
{
	public MoveScrollTarget			target;
	public bool						next;
	
	void					Start()
	{
		target.AddBtn(this);
	}
	
	void					OnClick()
	{
		if (next)
		{
			target.MoveNext();
		}
		else
		{
			target.MovePrev();
		}
	}
}
