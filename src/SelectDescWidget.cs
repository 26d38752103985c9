/*
 * Marks a title and description entry as selected or not. When both the selected and notSelected
 * objects are assigned it swaps them; otherwise it shows or hides the whole object.
 */
using UnityEngine;

public class SelectDescWidget : MonoBehaviour 
{
	public UILabel labelName;
	public UILabel labelDesc;
	public GameObject selected;
	public GameObject notSelected;
	
	TweenReset _tweenReset;
	
	public void Select(string title, string desc)
	{
		// A TweenReset component is added on the first Select only, and its Reset runs on every
		// Select.
		if(_tweenReset == null)
			_tweenReset = gameObject.AddComponent<TweenReset>();
		if(_tweenReset)
			_tweenReset.Reset();
		
		if(selected != null && notSelected != null)
		{
			selected.SetActive(true);
			notSelected.SetActive(false);
		}
		else
		{
			gameObject.SetActive(true);
		}
		
		if(labelName != null)
		{
			labelName.text = title;
		}
		
		// labelDesc is written without a null check, unlike labelName.
		labelDesc.text = desc;
	}
	
	public void Unselect()
	{
		if(selected != null && notSelected != null)
		{
			selected.SetActive(false);
			notSelected.SetActive(true);
		}
		else
		{
			gameObject.SetActive(false);
		}
	}
}
