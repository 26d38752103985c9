using UnityEngine;
using System;
using System.Collections.Generic;
using Core;

/// <summary>
/// A lazy singleton. It uses an existing instance if there is one, creates one if not, and keeps it
/// across scene loads so the fetched stock and its timing outlive the bag screen.
/// </summary>
public class MatShopManager : MonoBehaviour {
	
	private static MatShopManager mInstance = null;
	public static MatShopManager Instance
	{
		get {
			if( mInstance == null ) {
				mInstance = FindObjectOfType( typeof( MatShopManager ) ) as MatShopManager ;
				if( mInstance == null )
				{
					GameObject obj = new GameObject( "MatShopManager" ) ;
					mInstance = obj.AddComponent< MatShopManager >() ;
				}
			}
			return mInstance ;
		}
	}
	
	public static void Destroy ()
	{
		if (mInstance != null)
		{
			GameObject.Destroy(mInstance.gameObject);
		}
	}
	
	public delegate void RequestCallback();
	
	// private field
	private List<MatShopSalesItem> _matShopSalesTable = new List<MatShopSalesItem>();
	private long _nextMatShopRefreshTime;
	// GetMaterialShopInfos를 요청한 시간을 기록함
	private System.DateTime	_lastRefreshTime	= new System.DateTime(0);
	
	// public field & accessor
	public List<MatShopSalesItem> MatShopSalesTable		{ get{ return _matShopSalesTable; } }
	/// <summary>
	/// With includeLocked false the search stops at the unlocked slot count, so only items in open
	/// slots can be found.
	/// </summary>
	public MatShopSalesItem FindSalesItem (int itemType, bool includeLocked=true)
	{
		for (int i = 0; i < _matShopSalesTable.Count; i++)
		{
			MatShopSalesItem	salesItem	= _matShopSalesTable[i];
			
			if (includeLocked == false)
			{
				if (i >= Session.Instance.teamInfo.GetCurMatShopSlotNum())
					break;
			}
			
			if (itemType == salesItem.itemType)
				return salesItem;
		}
		
		return null;
	}

	// Awake works like a constructor in Unity 
	void Awake() {
		DontDestroyOnLoad(gameObject);
	}
	
	// 산물 상점 정보를 요청해야하는지 확인
	public bool ShouldRequestGetMaterialShopInfos ()
	{
		System.DateTime	now	= System.DateTime.Now;
		
		// 여러 컴포넌트로 시간단위 체크해서 교차 검증
		// System.DateTime to minute
		long	deltaTick		= now.Ticks - _lastRefreshTime.Ticks;
		long	currentTime		= deltaTick / TimeSpan.TicksPerMinute;
		
		// A fetch is due whenever the local calendar hour differs from the hour of the last
		// request. The initial DateTime(0) always differs, so the first call always fetches.
		if (_lastRefreshTime.Year != now.Year	||
			_lastRefreshTime.Month != now.Month	||
			_lastRefreshTime.Day != now.Day		||
			_lastRefreshTime.Hour != now.Hour)
		{
			// 정시를 넘어갔으면 갱신
			return	true;
		}
		
		return false;
	}
	
	// 산물 상점에 필요한 정보를 전송하는 함수
    public void RequestGetMaterialShopInfos(RequestCallback callback)
	{
		// 여기서 업데이트 시간 갱신이 필요하지만 한 함수에서 한번만 호출 되도록 하면 
		// 서버쪽 요청에 딜레이 타임이 걸리기 때문에 함수 종료 이전에 요청 시간 넣어두어야 함
		_lastRefreshTime	= System.DateTime.Now;
		
		GameClient.Instance.GetMaterialShopInfos(
		(ResponseType resonseType, LitJson.JsonData data) =>
		{
			if (resonseType == ResponseType.OK)
			{
				List<MatShopInfoSchema>	newMatShopInfos	= Serialize.deserializeListFromJson<MatShopInfoSchema>(data["newMatShopInfos"].ToJson());
				long					newLastTime		= (long)data["newMatShopLastTime"];
				long					nextTime		= (long)data["nextTime"];
				List<MatShopSalesItem>	newSalesTable	= Serialize.deserializeListFromJson<MatShopSalesItem>(data["matShopSalesTable"].ToJson());

				Session.Instance.teamInfo.matShopInfos	= newMatShopInfos;
				Session.Instance.teamInfo.matShopLastTime	= newLastTime;
				_matShopSalesTable	= newSalesTable;
				_nextMatShopRefreshTime	= nextTime;
				
				callback();
				
				return true;
			}
			
			return false;
		});
	}
	
	// 다음 리프레시 시간까지 남은 시간을 밀리 초 단위로 리턴함
	public long GetRemainTimeToRefresh ()
	{
		// Both values are server ticks; a negative result means the restock time has passed.
		return _nextMatShopRefreshTime - TimeUtil.GetCurrentServerTick();
	}
	
	public bool CanBuyMaterials (List<Core.Tuple2> materials, bool includeLocked=false, bool checkItemNum=false)
	{
		foreach (Core.Tuple2 material in materials)
		{
			MatShopSalesItem	salesItem	= FindSalesItem(material.x, includeLocked);
			if (salesItem == null)
				return false;
			
			if (checkItemNum == true)
			{
				int	itemBoughtNum	= Session.Instance.teamInfo.GetMatShopItemBoughtNum(material.x);
				
				// With checkItemNum, each material must still have at least y units left. For
				// example, a stock of 5 with 3 bought fails a request for 3.
				if (salesItem.itemNum - itemBoughtNum < material.y)
					return false;
			}
		}
		
		return true;
	}
}
