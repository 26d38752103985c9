/*
 * Shows one category of the session's mail list in pages of three. Load sets the category, and
 * Refresh rebuilds the filtered list, recomputes the page range and redraws the current page.
 * MovePrev and MoveNext wrap around, and MovePage rebuilds the grid rows from MailItemWidget
 * prefabs.
 */
using UnityEngine;
using System.Collections.Generic;

public class MailListWidget : MonoBehaviour {
		
	public GameObject mailItemPrefab;
	public UIGrid list;
	public UILabel labelPageNo;
	public GameObject exist;
	public GameObject empty;
	
	private int mCurrentPage = 0;
	private int mTotalPage = 0;
	private MailCategoryType mType;
	
	private int mItemCountPerPage = 3;
	
	List<MailSchema> mMailList = new List<MailSchema>();
	
	public void Load( MailCategoryType type ) {
		mType = type;
		Refresh();
	}
	
	public void Refresh() {
		mMailList.Clear();
		foreach( MailSchema mail in Session.Instance.teamInfo.mailList ) {	
			MailCategoryType mailType = mail.categoryType;
			if( mailType != mType ) {
				continue;
			}
			
			mMailList.Add(mail);
		}
		
		// mTotalPage holds the last zero-based page index, not a count. 7 mails give 7/3 = 2
		// (pages 0..2). 6 mails give 2 minus 1 = 1. 0 mails give -1, which is raised to 0, so an
		// empty list still shows "1/1".
		mTotalPage = mMailList.Count / mItemCountPerPage;
		if( mMailList.Count % mItemCountPerPage == 0 ) {
			--mTotalPage;
		}
		if( mTotalPage < 0 ) {
			mTotalPage = 0;	
		}
				
		// The page index is kept across refreshes and category changes. MovePage clamps it when
		// the list has shrunk.
		MovePage(mCurrentPage);
		
		if( mMailList.Count > 0 ) {
			exist.SetActive(true);
			empty.SetActive(false);	
		} else {
			exist.SetActive(false);
			empty.SetActive(true);	
		}
	}
	
	void MovePrev() {
		--mCurrentPage;
		if( mCurrentPage < 0 ) {
			mCurrentPage = mTotalPage;	
		}
		MovePage( mCurrentPage );
	}
	
	void MoveNext() {
		++mCurrentPage;
		if( mCurrentPage > mTotalPage ) {
			mCurrentPage = 0;
		}
		MovePage( mCurrentPage );
	}
		
	void MovePage( int pageNo ) {
		UnityHelper.DestroyAllChilds(list.gameObject);
		
		mCurrentPage = Mathf.Clamp(pageNo, 0, mTotalPage);
		labelPageNo.text = (mCurrentPage + 1)+"/"+(mTotalPage + 1);
		
		int begin = mCurrentPage * mItemCountPerPage;
		int end = begin + mItemCountPerPage;
		if( end > mMailList.Count ) {
			end = mMailList.Count;
		}
		
		for( int i = begin ; i < end ; ++i ) {			
			GameObject obj = NGUITools.AddChild(list.gameObject, mailItemPrefab);
			MailItemWidget item = obj.GetComponent<MailItemWidget>();
			item.Set(mMailList[i]);			
		}
		
		list.repositionNow = true;
	}
}
