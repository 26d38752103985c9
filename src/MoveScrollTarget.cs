/*
 * Pages a set of draggable panels between fixed y positions. MoveNext and MovePrev pick the
 * nearest page past the first panel's current y and record a direction and a distance. Update then
 * moves that panel at speed units per second. The move stops when the distance is used up, a panel
 * reaches its bounds, or the user presses a panel. Every frame the buttons are shown only when the
 * scrollbar can move further their way.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(UIScrollBar))]
public class MoveScrollTarget : MonoBehaviour
{
	public	float					speed			= 1000.0f;
	
	public	List<UIDraggablePanel>	dragables;
	private	List<MoveScrollBtn>		btns = new List<MoveScrollBtn>();

	/// <summary>
	/// These positions must be in ascending order, because MoveNext scans upward and MovePrev scans
	/// downward, each for the nearest page.
	/// </summary>
	public float[]					pages;
	private UIScrollBar				scrollbar;

	private Vector3 				dir;
	private float					remainDist;
	private	bool					moving;
	
	private	float					epsilon			= 0.01f;
	
	void			Start()
	{	
		this.scrollbar = GetComponent<UIScrollBar>();
	}
	
	void			Update()
	{
		UpdateBtns();

		foreach (UIDraggablePanel dragable in this.dragables)
		{
			// if user control scrollbar
			if (dragable.isPressed)
			{
				this.moving = false;
			}
		}
		
		if (!this.moving)
		{
			return;
		}

		// Move dragable
		float currentDist = this.speed * Time.deltaTime;
		// Example: speed 1000 and a 0.016 s frame give 16 units. With 10 units left, it moves 10
		// and stops.
		if (currentDist >= this.remainDist)
		{
			currentDist = this.remainDist;
			this.moving = false;
		}
		
		this.remainDist -= currentDist;
		Vector3 displacement = currentDist * this.dir;
		this.dragables[0].MoveRelative(displacement);
		
		foreach (UIDraggablePanel dragable in this.dragables)
		{
			if (dragable.RestrictWithinBounds(true)) this.moving = false;
		}
	}

	private	void	UpdateBtns()
	{
		// Scroll values within 0.01 of either end hide the button that points that way.
		bool		canScrollUp = (this.scrollbar.scrollValue >= 0.01f);
		bool		canScrollDown = (this.scrollbar.scrollValue <= 0.99f);
		foreach (MoveScrollBtn btn in this.btns)
		{
			bool	enabled = (btn.next ? canScrollDown : canScrollUp);
			btn.gameObject.SetActive(enabled);
		}
	}

	/**
	 * start 값에서부터 target 값으로 이동시킨다
	 */
	private	void	Move(float start, float target)
	{
		Vector3 displacement = new Vector3(0, target - start, 0);
		this.dir = displacement.normalized;
		this.remainDist = displacement.magnitude;
		this.moving = true;
	}

	public	void	MovePrev()
	{
		float o = this.dragables[0].transform.localPosition.y;
		for (int i = this.pages.Length - 1; i >= 0; --i)
		{
			float e = this.pages[i];
			// Epsilon keeps the current page from being picked. Example: y is 200 and pages are
			// {0, 200, 400}. MoveNext skips 200, because 200 is not greater than 200.01, and moves
			// to 400.
			if (e < o - this.epsilon)
			{
				Move(o, e);
				break;
			}
		}
	}

	public	void	MoveNext()
	{
		float o = this.dragables[0].transform.localPosition.y;
		for (int i = 0; i < this.pages.Length; ++i)
		{
			float e = this.pages[i];
			if (e > o + this.epsilon)
			{
				Move(o, e);
				break;
			}
		}
	}

	internal void AddBtn(MoveScrollBtn moveScrollBtn)
	{
		this.btns.Add(moveScrollBtn);
	}
}
