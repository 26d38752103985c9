/*
 * Selects one side-menu entry by index, checking it and unchecking the rest; only the entry chosen
 * gets its MenuContext switched.
 */
using UnityEngine;
using System.Collections.Generic;

public class SideMenuWidget : MonoBehaviour
{
	bool _init;
	List<UICheckbox> _menus = new List<UICheckbox>();
	
	void Init()
	{
		if(_init)
			return;
		
		_init = true;
		
		// Direct children are collected once, on the first Select. Indices count only children
		// that have a UICheckbox, so a first child without one makes index 0 the second child.
		for(int i = 0; i < transform.childCount; i++)
		{
			Transform child = transform.GetChild(i);
			UICheckbox checkbox = child.GetComponent<UICheckbox>();
			if(checkbox != null)
			{
				_menus.Add(checkbox);
			}
		}
	}
	
	public void Select(int idx)
	{
		Init();
		
		for(int i = 0; i < _menus.Count; i++)
		{
			// An index outside the list unchecks every entry and switches no context.
			if(i == idx)
			{
				_menus[i].isChecked = true;
				MenuContext context = _menus[i].GetComponent<MenuContext>();
				if(context != null)
				{
					context.ChangeContext();
				}
			}
			else
			{
				_menus[i].isChecked = false;
			}
		}
	}
}
