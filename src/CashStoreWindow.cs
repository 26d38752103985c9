/*
 * Builds and runs the in-game cash store window through a chain of server requests. Show first
 * fetches the store item list, then the event image list, then the IAP event list. Each response
 * callback starts the next request. Only the last one loads the prefab, fills the widgets through
 * Init and selects the starting tab. A null or empty item list shows an error notice instead. The
 * static ActiveWindow holds the open window, so only one exists at a time. Init turns multi-touch
 * off on the UI camera and Close turns it back on, then fires the stored result callback and
 * destroys the window.
 */
using System.Collections.Generic;
using UnityEngine;
using BrivoRix.Unity3d;
using LitJson;

public class CashStoreWindow : MonoBehaviour
{
    /// <summary>
    /// Enum values double as indexes into tabViews; Max is only a count and sizes that array to
    /// four entries.
    /// </summary>
    public enum ViewType
    {
        Honor = 0,
        Energy,
        Gold,
        Crystal,

        Max
    }
    
    [System.Serializable]
    public class TabViewConfig
    {
        public GameObject view;
        public UICheckbox button;
    }
    
    public InfoBar infoBar;
    /// <summary>
    /// One entry per ViewType, in enum order. ChangeView compares each array index with the chosen
    /// enum value, so the inspector order must match the enum.
    /// </summary>
    public TabViewConfig[] tabViews = new TabViewConfig[(int)ViewType.Max];
    /// <summary>
    /// IAP schedule events handed over by Init. The lookup and remove methods at the end of the
    /// class match them by product id.
    /// </summary>
    private List<ServiceEventScheduleSchema> eventList = new List<ServiceEventScheduleSchema>();
    
    private CashStoreWindowCallback resultCallback;
    
    /// <summary>
    /// Set when Show finishes building a window and cleared in Close. Show and Hide use it to reach
    /// the open window.
    /// </summary>
    public static CashStoreWindow ActiveWindow;
    
    public static void Show(CashStoreWindowCallback callback, ViewType initialViewType = ViewType.Crystal)
    {
        if (ActiveWindow != null)
        {
            // Closing the old window also runs that window's result callback before the new
            // requests start.
            ActiveWindow.Close();
        }
        
        GetCashStoreInfoList(delegate (List<CashStoreItemSchema> list) {
            // Both a null list (non-array response) and an empty list fall through to the error
            // notice below.
            if (list != null && list.Count > 0)
            {
                GameRequestCallback iapEventCallback = delegate(ResponseType responseType, JsonData data) {
                    List<ServiceEventScheduleSchema> iapEventList = new List<ServiceEventScheduleSchema>();
                    if (responseType == ResponseType.OK)
                    {
                        // The server tick is synced into TimeManager before any event entries are
                        // read.
                        long serverTick = (long)data["curTick"];
                        TimeManager.Instance.SyncTick(serverTick);
                        JsonData eventData = data["events"];
                        if (eventData.IsArray)
                        {
                            for(int k = 0; k < eventData.Count; k++ )
                            {
                                ServiceEventScheduleSchema schema = Serialize.deserializeFromJson<ServiceEventScheduleSchema>(eventData[k]);
                                // Only schedule entries of the IAP event type are kept for the
                                // store; all other types are skipped.
                                if( schema.eventType != (int)ScheduleEventType.IapEvent ) continue ;
                                
                                iapEventList.Add(schema);
                            }
                        }
                    }
                    
                    GameObject windowObject = ResourceManager.LoadByPath ("Ui/_Prefab/Shop/Shop_Prefab");
                    CashStoreWindow storeWindow = windowObject.GetComponent ("CashStoreWindow") as CashStoreWindow;
                    UIUtil.AttachToCamera (windowObject);
                    windowObject.transform.localPosition = Vector3.zero;
                    windowObject.transform.localScale = Vector3.one;
                    // ActiveWindow is assigned before Init and ChangeView run on the new window.
                    ActiveWindow = storeWindow;
                    storeWindow.Init(list, iapEventList, callback);
                    // Opens on the requested tab, which defaults to Crystal.
                    storeWindow.ChangeView(initialViewType);
                    return true;
                };
                
                GameRequestCallback imageEventCallback = delegate(ResponseType responseType, JsonData data) {
                    List<ServiceEventScheduleSchema> iapEventImageList = new List<ServiceEventScheduleSchema>();
                    if (responseType == ResponseType.OK)
                    {
                        if (data.IsArray && data.Count > 0)
                        {
                            for(int k = 0; k < data.Count; k++ )
                            {
                                ServiceEventScheduleSchema schema = Serialize.deserializeFromJson<ServiceEventScheduleSchema >(data[k]);
                                if( schema.eventType != (int)ScheduleEventType.ImageEvent ) continue ;
                                // 팝업이 불가능한 것은 패스
                                if (string.IsNullOrEmpty(schema.data.eventImageUrl)) continue;
                                // An image event is kept only if it is the image type, has a
                                // non-empty image URL and uses the popup display type.
                                if( schema.data.eventImageType != (int)ScheduleImageEventType.Popup ) continue ;
                                iapEventImageList.Add(schema);
                            }
                        }
                    }

                    // When there are popups, the IAP event list is requested only from the popup
                    // window's callback. The store window therefore appears after the images, not
                    // alongside them.
                    if( iapEventImageList.Count > 0 )
                        IapEventImageWindow.Show(iapEventImageList.ToArray(), delegate() {
                           GameClient.Instance.GetIapEventList(iapEventCallback); 
                        });
                    else
                        GameClient.Instance.GetIapEventList(iapEventCallback);                    
                    return true;
                };
                
                // Starts the chain: image list, then optional popups, then the IAP event list,
                // then the window itself.
                GameClient.Instance.GetEventImageUrlList( imageEventCallback );
            }
            else
            {
                // The caller's callback is passed through the notice's own callback, so it still
                // runs when no store can be shown.
                NoticeWindow.Show(Localizer.LT("code.cashstorewindow.cs.3"), delegate () {
                    if (callback != null)
                    {
                        callback();
                    }
                }, NoticeWindow.NoticeType.Error);
            }
        });
    }
    
    public static void Hide() 
    {
        if (ActiveWindow != null) {
            ActiveWindow.Close ();
        }
    }

    public List<ServiceEventScheduleSchema> EventList {
        get { return this.eventList; }
    }
    
    public delegate void GetCashStoreInfoListCallback(List<CashStoreItemSchema> list);
    /// <summary>
    /// Requests the store item list and hands the deserialized items to the callback. An OK
    /// response that is not an array yields null. A non-OK response never calls the callback at
    /// all.
    /// </summary>
    public static void GetCashStoreInfoList(GetCashStoreInfoListCallback callback)
    {
        GameRequestCallback gcallback = delegate(ResponseType responseType, JsonData data) {
            if (responseType == ResponseType.OK) {
                if (data.IsArray) {
                    List<CashStoreItemSchema> list = new List<CashStoreItemSchema> ();
                    for (int index = 0; index < data.Count; index++) {
                        JsonData item = data [index];
                        // Null array entries are skipped rather than deserialized.
                        if (item != null) {
                            CashStoreItemSchema schema = Serialize.deserializeFromJson<CashStoreItemSchema> (item);
                            list.Add (schema);
                            if( schema.productType == "crystal" || schema.productType == "monthcard" )
                            {
                                // Crystal and month-card products are named by their total amount.
                                // For example, amount 100 and bonus 20 format 120 into the
                                // localized name.
                                int cash = schema.amount + schema.bonus;
                                string name = string.Format(Localizer.LT("code.cashstorewindow.cs.7"), cash);
                                // Registration happens only once per product id, so repeated store
                                // fetches do not register a product again.
                                if( NtOrderInfo.hasProduct( schema.productId ) == false )
                                {
                                    NtOrderInfo.regProduct( schema.productId, name, schema.priceCash, schema.eRatio );
                                }
                            }
                        }
                    }
                    callback (list);
                }
                else
                    callback (null);
                return true;
            }
            // False is returned only for non-OK responses, and in that case the caller's callback
            // is not invoked.
            return false;
        };
        GameClient.Instance.GetCashStoreItemList (gcallback);
    }
    
    /// <summary>
    /// Stores the callback and events, then matches every child item widget, inactive ones
    /// included, against the fetched list by product id.
    /// </summary>
    void Init(List<CashStoreItemSchema> list, List<ServiceEventScheduleSchema> evtList, CashStoreWindowCallback cb)
    {
        this.resultCallback = cb;
        this.eventList = evtList;
        
        CashStoreItemWidget[] widgets = GetComponentsInChildren<CashStoreItemWidget>(true);
        if (widgets != null) {
            foreach (CashStoreItemWidget widget in widgets) {
                // The honor widget is always configured and shown, whether or not the server list
                // has a matching product.
                if (widget.productType == CashStoreItemWidget.ProductType.honormerc)
                {
                    widget.SetAsHonorMerc();
                    widget.gameObject.SetActive(true);
                    continue;
                }
                bool foundItem = false;
                foreach (CashStoreItemSchema item in list) {
                    // The first schema with an equal product id wins; later duplicates are
                    // ignored.
                    if (item.productId.CompareTo (widget.productId) == 0) {
                        widget.SetSchema (item);
                        foundItem = true;
                        break;
                    }
                }
                // A widget is shown only if a matching product was found and its type is neither
                // crystal nor month card. Those two types still receive their schema but stay
                // hidden.
                widget.gameObject.SetActive (foundItem && widget.productType != CashStoreItemWidget.ProductType.crystal && widget.productType != CashStoreItemWidget.ProductType.monthcard);
            }
        }
        
        UIGrid[] grids = GetComponentsInChildren<UIGrid>(true);
        if (grids != null)
        {
            foreach (UIGrid grid in grids) {
                // Grids are told to reposition after the widgets' visibility changed, so hidden
                // entries leave no gaps.
                grid.repositionNow = true;
            }
        }
        
        Camera cam = UICamera.mainCamera;
        if (cam != null) {
            // Multi-touch stays off while the store is open; Close turns it back on.
            cam.GetComponent<UICamera>().allowMultiTouch = false;
        }
    }

    void Close()
    {
        // Scroll panels are reset before teardown, and only those active in the hierarchy.
        UIDraggablePanel[] panels = GetComponentsInChildren<UIDraggablePanel> (true);
        foreach (UIDraggablePanel panel in panels) {
            if(panel.gameObject.activeInHierarchy)
                panel.ResetPosition();
        }
        
        if (resultCallback != null) {
            // The result callback runs before ActiveWindow is cleared and the object is destroyed.
            resultCallback();
        }

        ActiveWindow = null;
        // Unity destroys the object at the end of the frame, so the camera setting below still
        // runs.
        Object.Destroy (gameObject);

        Camera cam = UICamera.mainCamera;
        if (cam != null) {
            cam.GetComponent<UICamera>().allowMultiTouch = true;
        }
    }
    
    public void OpenCouponInputWidget()
    {
        // Opens the coupon window with an empty completion callback.
        CouponWindow.Show(delegate () {
        });
    }
    
    void ChangeToHonorView()
    {
        // Each of these four methods is a parameterless wrapper that selects one fixed tab through
        // ChangeView.
        this.ChangeView(ViewType.Honor);
    }
    
    void ChangeToEnergyView()
    {
        this.ChangeView(ViewType.Energy);
    }
    
    void ChangeToGoldView()
    {
        this.ChangeView(ViewType.Gold);
    }
    
    void ChangeToCrystalView()
    {
        this.ChangeView(ViewType.Crystal);
    }

    /// <summary>
    /// Resets active scroll panels, then shows only the chosen tab. For example, Gold (2) activates
    /// the view and checks the button at index 2, while indexes 0, 1 and 3 are hidden and
    /// unchecked.
    /// </summary>
    private void ChangeView(ViewType view)
    {
        UIDraggablePanel[] panels = GetComponentsInChildren<UIDraggablePanel> (true);
        foreach (UIDraggablePanel panel in panels) {
            if(panel.gameObject.activeInHierarchy)
                panel.ResetPosition();
        }

        for( int i = 0 ; i< tabViews.Length ; i++ ) {
            TabViewConfig config = this.tabViews[i];
            // A missing view or button in an entry is skipped, and the other half of that entry is
            // still updated.
            if (config.view != null) {
                config.view.SetActive ((i == (int)view) ? true : false);
            }
            if (config.button != null) {
                config.button.isChecked = (i == (int)view) ? true : false;
            }
        }
    }
    
    /// <summary>
    /// Returns the first event whose product id matches, or null when none does.
    /// </summary>
    public ServiceEventScheduleSchema GetEventInfoForProductId(string productId)
    {
        foreach( ServiceEventScheduleSchema schema in eventList )
        {
            if( schema.data.iapEventProductId == productId ) return schema;
        }
        return null;
    }

    /// <summary>
    /// Removes only the first matching event. The method returns right after the removal.
    /// </summary>
    public void RemoveEventInfoForProductId(string productId)
    {
        foreach (ServiceEventScheduleSchema schema in eventList)
        {
            if (schema.data.iapEventProductId == productId)
            {
                eventList.Remove(schema);
                return;
            }
        }
    }
}
