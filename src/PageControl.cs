/*
 * Base class for paged item lists. A subclass supplies CreatePageItem and calls RefreshPage with
 * its item count. MovePage destroys every child of each grid in ItemList and builds the current
 * page's items into each grid. Pages are zero-based, and _totalPage holds the last page index, as
 * the label's +1 and the 0.._totalPage clamp show. The first RefreshPage saves each grid's panel
 * position and clip range so that later refreshes can scroll the panels back.
 */
using UnityEngine;
using System.Collections.Generic;

public abstract class PageControl : MonoBehaviour 
{
	/// <summary>
	/// The "before" callback gets the page number as requested, before clamping and before items
	/// are rebuilt; the "after" callback gets the clamped page.
	/// </summary>
	protected delegate void MovePageCallbakType(int pageNo);
	protected delegate void InvalidateCallbackType(GameObject obj);
	
	public UIGrid[] ItemList;
	public UILabel LabelPageNo;
	public GameObject ButtonPrev;
	public GameObject ButtonNext;
	public string FunctionName;
	public GameObject MessageTarget;
	public GameObject Empty;
	public GameObject NoEmpty;
	public bool SelectOnCreate;
	
	protected int _currentPage;
	protected int _totalPage;
	public int CurrentPage { get { return _currentPage; } }
	public int TotalPage { get { return _totalPage; } }
	
	protected int _visibleItemCount;
	private int _totalItemCount;
	protected MovePageCallbakType OnBeforeMovePageCallback;
	protected MovePageCallbakType OnMovePageCallback;
	protected InvalidateCallbackType OnInvalidateCallback;
	
	/// <summary>
	/// Guards the one-time setup: the prev and next buttons are bound and the panel snapshots are
	/// taken only on the first RefreshPage.
	/// </summary>
	bool _initPageControl;
	List<Vector3> _initialListPosList = new List<Vector3>();
	List<Vector4> _initialClipRangeList = new List<Vector4>();
	
	void InitPageControl()
	{
		if(_initPageControl)
			return;
		
		_initPageControl = true;
		
		if(ButtonPrev != null)
			UIUtil.BindButtonMessage(ButtonPrev, gameObject, "MovePrevPage");
		if(ButtonNext != null)
			UIUtil.BindButtonMessage(ButtonNext, gameObject, "MoveNextPage");
			
		for(int i = 0; i < ItemList.Length; i++)
		{
			// The snapshots are stored in ItemList order, so index i in RefreshPage restores each
			// grid's own panel.
			UIPanel panel = NGUITools.FindInParents<UIPanel>(ItemList[i].gameObject);
			_initialListPosList.Add(panel.transform.localPosition);
			_initialClipRangeList.Add(panel.clipRange);
		}
	}
	
	protected abstract GameObject CreatePageItem(int listIndex, int itemIndex);
	
	protected void RefreshPage(int itemCount, int visibleItemCount, bool resetTransform = true)
	{
		InitPageControl();
		_totalItemCount = itemCount;
		_visibleItemCount = visibleItemCount;
		_totalPage = UIUtil.CalcTotalPage(_totalItemCount, _visibleItemCount);
		
		// The current page is kept across refreshes and clamped inside MovePage, so a list that
		// shrank lands on its new last page.
		MovePage(_currentPage);
		
		if(Empty != null)
			Empty.SetActive(_totalItemCount == 0);
		
		if(NoEmpty != null)
			NoEmpty.SetActive(_totalItemCount > 0);
		
		// This restores the saved panel position and clip range to scroll each list back to its
		// start, and hides the grids when there are no items.
		if(resetTransform)
		{
			for(int i = 0; i < ItemList.Length; i++)
			{
				ItemList[i].gameObject.SetActive(_totalItemCount != 0);
				UIPanel panel = NGUITools.FindInParents<UIPanel>(ItemList[i].gameObject);
				panel.transform.localPosition = _initialListPosList[i];
				panel.clipRange = _initialClipRangeList[i];
			}
		}
	}
	
	void MovePrevPage()
	{
		int nextPage = _currentPage - 1;
		// Going back from page 0 wraps to the last page, and going forward from the last page
		// wraps to 0.
		if(nextPage < 0)
			nextPage = _totalPage;
		
		MovePage(nextPage);
	}
	
	void MoveNextPage()
	{
		int nextPage = _currentPage + 1;
		if(nextPage > _totalPage)
			nextPage = 0;
		
		MovePage(nextPage);
	}
	
	public void MovePage(int pageNo)
	{
		_currentPage = pageNo;
		
		if(OnBeforeMovePageCallback != null)
		{
			OnBeforeMovePageCallback(_currentPage);
		}
		
		foreach(var l in ItemList)
		{
			foreach(var t in l.transform)
			{
				UICheckbox checkbox = ((Transform)t).GetComponent<UICheckbox>();
				if(checkbox)
				{
					// Each old checkbox is unchecked and taken out of its radio group before its
					// object is destroyed.
					checkbox.radioButtonRoot = null;
					checkbox.isChecked = false;
				}
			}
			
			UnityHelper.DestroyAllChilds(l.gameObject);
		}
		
		// The clamp keeps out-of-range requests inside 0.._totalPage, for example a MovePage(99)
		// from outside the class.
		_currentPage = Mathf.Clamp(pageNo, 0, _totalPage);
		
		if(LabelPageNo != null)
		{
			LabelPageNo.text = (_currentPage + 1) + "/" + (_totalPage + 1);
		}
		
		// For example, page 2 with 5 items per page and 12 items gives idxBegin 10 and idxEnd 15,
		// clipped to 12, so two items are built.
		int idxBegin = _currentPage * _visibleItemCount;
		int idxEnd = idxBegin + _visibleItemCount;
		if(idxEnd > _totalItemCount)
		{
			idxEnd = _totalItemCount;
		}
		
		// Every grid gets the same index range. CreatePageItem gets the grid index so it can build
		// different items per list, and a null result skips that slot.
		for(int dataIdx = 0; dataIdx < ItemList.Length; dataIdx++)
		{
			Transform parent = ItemList[dataIdx].transform;
			bool itemSelected = false;
			GameObject selectedItem = null;
			for(int itemIdx = idxBegin; itemIdx < idxEnd; itemIdx++)
			{
				GameObject item = CreatePageItem(dataIdx, itemIdx);
				if(!item)
					continue;
				
				item.transform.parent = parent;
				item.transform.localPosition = Vector3.zero;
				item.transform.localRotation = Quaternion.identity;
				item.transform.localScale = Vector3.one;
				item.layer = parent.gameObject.layer;
				if(!string.IsNullOrEmpty(FunctionName))
				{
					UIUtil.BindButtonMessage(item, MessageTarget == null ? gameObject : MessageTarget, FunctionName);
				}
				
				UIDragPanelContents contents = item.GetComponent<UIDragPanelContents>();
				if(contents != null)
				{
					// Dragging an item scrolls the UIDraggablePanel found on the grid's parent.
					contents.draggablePanel = ItemList[dataIdx].transform.parent.GetComponent<UIDraggablePanel>();
				}
				
				UICheckbox checkbox = item.GetComponent<UICheckbox>();
				if(checkbox != null)
				{
					// All checkboxes in one grid share that grid as their radio root. With
					// SelectOnCreate, only the first checkbox built in each grid is checked.
					checkbox.radioButtonRoot = ItemList[dataIdx].transform;
					if(!itemSelected && SelectOnCreate)
					{
						itemSelected = true;
						checkbox.isChecked = true;
						selectedItem = item;
					}
				}
			}
			ItemList[dataIdx].repositionNow = true;
			
			// The auto-selected item is reported with the same function name used for clicks, sent
			// to MessageTarget or, when that is unset, to this object.
			if(selectedItem != null && !string.IsNullOrEmpty(FunctionName))
			{
				if(MessageTarget != null)
					MessageTarget.SendMessage(FunctionName, selectedItem, SendMessageOptions.DontRequireReceiver);
				else
					gameObject.SendMessage(FunctionName, selectedItem, SendMessageOptions.DontRequireReceiver);
			}
		}
		
		if(OnMovePageCallback != null)
		{
			OnMovePageCallback(_currentPage);
		}
	}
	
	public void RepositionLists()
	{
		foreach(var l in ItemList)
		{
			l.repositionNow = true;
		}
	}
	
	protected void InvalidatePage()
	{
		// Without a callback this does nothing; otherwise every existing item object is passed to
		// it and no item is rebuilt.
		if(OnInvalidateCallback == null)
			return;
		
		foreach(var l in ItemList)
		{
			foreach(var t in l.transform)
			{
				OnInvalidateCallback(((Transform)t).gameObject);
			}
		}
	}
}
