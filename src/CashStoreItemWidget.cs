/*
 * Drives one cash store entry: SetSchema fills its labels from a product schema and from the store
 * window's active purchase event, and Buy routes a tap to a flow for that product type. Currency
 * and boost purchases ask for confirmation and call the matching GameClient request. On success
 * they copy the server's returned totals into Session.Instance.teamInfo and refresh InfoBar.
 * Crystal and month-card purchases go through the platform SDK instead: an optional event-limit
 * check, SDK login, a server-issued order number, an SDK order check retried every three seconds,
 * then a server purchase call. SetSchema must run before Buy, because every purchase path except
 * the honor-point one reads the stored schema.
 */
using UnityEngine;
using System.Collections;
using LitJson;

public class CashStoreItemWidget : MonoBehaviour
{
	/// <summary>
	/// Key sent to the server and SDK purchase calls and used to look up this entry's event; it is
	/// not taken from the schema, while BuyCrystal's success handler looks events up by
	/// schema.productId.
	/// </summary>
	public string productId;
	/// <summary>
	/// Selects the branch in SetSchema, in Buy and in the SDK purchase step.
	/// </summary>
	public ProductType productType;

	/// <summary>
	/// Each label and root below may be left unassigned; SetSchema checks each one for null before
	/// using it.
	/// </summary>
	public UILabel nameLabel;
	public UILabel amountLabel;
	public UILabel priceLabel;
	public UILabel bonusLabel;
	public GameObject eventRoot;
	public GameObject bannerDouble;

	/// <summary>
	/// Last schema passed to SetSchema; the purchase methods read it, and BuyCrystal re-applies it
	/// once an event's per-team limit is reached.
	/// </summary>
	private CashStoreItemSchema schema;
	/// <summary>
	/// True only while the active event for productId has iapEventType "double"; reset on every
	/// SetSchema call.
	/// </summary>
	private bool isDoubleEvent;

	/// <summary>
	/// These three fields carry an in-flight SDK order check to the retry coroutine; NtCheckOrder
	/// sets them and its SDK handler clears them, so a null _tempProgressWindow means the SDK has
	/// answered.
	/// </summary>
	private string _tempOrderNumber;
	private GameRequestCallback _tempBuyCallback;
	private GameObject _tempProgressWindow;

	/// <summary>
	/// Buy handles each value, but SetSchema sets no name, amount or price text for honormerc;
	/// SetAsHonorMerc fills the price and bonus labels for that entry.
	/// </summary>
	public enum ProductType
	{
		energy,
		gold,
		crystal,
		fastplay,
		fastgold,
		fastmexp,
		fastmdrop,
		honormerc,
		blueprint,
        monthcard,
	}

	/// <summary>
	/// Shows the roulette price from balance data as a negative number, e.g. a price of 500 gives
	/// "-500", plus the same fixed bonus text and tint that SetSchema uses when there is no bonus.
	/// </summary>
	public void SetAsHonorMerc()
	{
		priceLabel.text = string.Format("-{0}", Core.BalanceManager.getMonsterParameter().honorPointRangeRouletteInfo.price);

		bonusLabel.text = Localizer.LT("code.cashstoreitemwidget.cs.1");
		Color c = new Color(0.7921569f, 0.7882353f, 0.6901961f);         // 후광색 설정
		// Setting the tween's color applies c now, and restarting the tween toward the same color
		// lets any running tween end on c instead of overwriting it.
		bonusLabel.GetComponent<TweenColor>().color = c;
		TweenColor.Begin(bonusLabel.gameObject, 0.03f, c);
	}

	/// <summary>
	/// Stores the schema, then rebuilds the event banner and all four labels. A product type or
	/// value with no matching branch leaves that label's earlier text in place.
	/// </summary>
	public void SetSchema(CashStoreItemSchema s)
	{
		schema = s;

		isDoubleEvent = false;

        // Month cards always show eventRoot, whatever events are scheduled, and never count as a
        // double event.
        if (productType == ProductType.monthcard)
        {
            if (eventRoot != null)
                eventRoot.SetActive(true);
        }
        else
        {            
            // Needs CashStoreWindow.ActiveWindow to exist; a null event hides the event root.
            ServiceEventScheduleSchema eventInfo = CashStoreWindow.ActiveWindow.GetEventInfoForProductId(productId);
            if (eventInfo != null)
            {
                if (eventRoot != null)
                    eventRoot.SetActive(true);

                // Only "double" events turn on the banner and the x2 suffix; other event types
                // still show eventRoot.
                if (eventInfo.data.iapEventType == "double")
                    isDoubleEvent = true;
            }
            else
            {
                if (eventRoot != null)
                    eventRoot.SetActive(false);
            }
        }      

		if (bannerDouble != null)
			bannerDouble.SetActive(isDoubleEvent);

		if (nameLabel != null) {
			if (productType == ProductType.gold) {
				nameLabel.text = Localizer.LT("code.cashstoreitemwidget.cs.2");
			} else if (productType == ProductType.crystal) {
				nameLabel.text = Localizer.LT("code.cashstoreitemwidget.cs.3");
			} else if (productType == ProductType.fastplay) {
				nameLabel.text = Localizer.LT("code.cashstoreitemwidget.cs.4");
			} else if (productType == ProductType.energy) {
				nameLabel.text = Localizer.LT("code.cashstoreitemwidget.cs.5");
			} else if (productType == ProductType.fastgold) {
				// The boost rate is formatted into the name, so each fast product's name changes
				// with schema.rate.
				nameLabel.text = string.Format(Localizer.LT("code.cashstoreitemwidget.cs.6"), Util.GetMultiplierString(s.rate));
			} else if (productType == ProductType.fastmexp) {
				nameLabel.text = string.Format(Localizer.LT("code.cashstoreitemwidget.cs.7"), Util.GetMultiplierString(s.rate));
			} else if (productType == ProductType.fastmdrop) {
				nameLabel.text = string.Format(Localizer.LT("code.cashstoreitemwidget.cs.8"), Util.GetMultiplierString(s.rate));
            } else if (productType == ProductType.blueprint) {
                nameLabel.text = string.Format(Localizer.LT("code.cashstoreitemwidget.cs.42"));
            } else if (productType == ProductType.monthcard)
            {
                nameLabel.text = string.Format(Localizer.LT("code.cashstoreitemwidget.cs.57"));
            }
		}

		if (amountLabel != null) {
			if (productType == ProductType.gold) {
				amountLabel.text = string.Format(Localizer.LT("code.cashstoreitemwidget.cs.9"), schema.amount.ToString("N0"));
			} else if (productType == ProductType.crystal) {
				amountLabel.text = string.Format(Localizer.LT("code.cashstoreitemwidget.cs.10"), schema.amount.ToString("N0"));
				// The number is not doubled. For example, amount 300 during a double event shows
				// the formatted 300 text followed by "x2".
				if (isDoubleEvent)
					amountLabel.text += "x2";
			} else if (productType == ProductType.fastplay) {
				amountLabel.text = string.Format(Localizer.LT("code.cashstoreitemwidget.cs.11"), schema.amount.ToString("N0"));
			} else if (productType == ProductType.energy) {
				amountLabel.text = string.Format(Localizer.LT("code.cashstoreitemwidget.cs.12"), schema.amount.ToString("N0"));
			} else if (productType == ProductType.fastgold || productType == ProductType.fastmexp || productType == ProductType.fastmdrop) {
				// schema.amount counts hours: amount * 60 gives minutes as an int, and multiplying
				// by the long 60,000 gives milliseconds as a long. For example, 2 becomes 120 and
				// then 7,200,000.
				amountLabel.text = TimeUtil.GetRemainTimeString(schema.amount * 60 * (long)(60 * 1000), true);
			} else if (productType == ProductType.blueprint) {
                // rouletteType 0, 1 and 2 each pick a text, the same ones BuyBlueprint uses; any
                // other value leaves the amount label untouched.
                if (schema.rouletteType == 0)
                    amountLabel.text = Localizer.LT("code.cashstoreitemwidget.cs.43");
                else if (schema.rouletteType == 1)
                    amountLabel.text = Localizer.LT("code.cashstoreitemwidget.cs.44");
                else if (schema.rouletteType == 2)
                    amountLabel.text = Localizer.LT("code.cashstoreitemwidget.cs.45");


            } else if (productType == ProductType.monthcard) {
                // Month cards reuse the crystal amount format key.
                amountLabel.text = string.Format(Localizer.LT("code.cashstoreitemwidget.cs.10"), schema.amount.ToString("N0"));                
            }
        }

		if (priceLabel != null) {
			if (productType == ProductType.energy ||productType == ProductType.gold || productType == ProductType.fastplay ||
			    productType == ProductType.fastgold || productType == ProductType.fastmexp || productType == ProductType.fastmdrop ) {
				// A crystal price takes precedence over honor points, and honor points over gold.
				// With all three at zero the price label is not changed.
				if (schema.priceCrystal > 0)
					priceLabel.text = string.Format(Localizer.LT("code.cashstoreitemwidget.cs.10"), schema.priceCrystal.ToString("N0"));
				else if (schema.priceHonorPoint > 0)
					priceLabel.text = "-" + schema.priceHonorPoint.ToString("N0");
				else if (schema.priceGold > 0)
					priceLabel.text = "-" + schema.priceGold.ToString("N0");
            } else if (productType == ProductType.blueprint) {
                // Blueprints use the same precedence as the branch above.
                if (schema.priceCrystal > 0)
                    priceLabel.text = string.Format(Localizer.LT("code.cashstoreitemwidget.cs.10"), schema.priceCrystal.ToString("N0"));
                else if (schema.priceHonorPoint > 0)
                    priceLabel.text = "-" + schema.priceHonorPoint.ToString("N0");
                else if (schema.priceGold > 0)
                    priceLabel.text = "-" + schema.priceGold.ToString("N0");
            }
            else if (productType == ProductType.crystal || productType == ProductType.monthcard) {
                // Real-money items show priceCash through a format key instead of an in-game cost.
                string price = string.Format(Localizer.LT("code.cashstoreitemwidget.cs.52"), schema.priceCash);
                priceLabel.text = price;
            }                
        }

		if (bonusLabel != null) {
            // Blueprints always show fixed bonus text, even when schema.bonus is positive.
            if (productType == ProductType.blueprint) {
                bonusLabel.text = Localizer.LT("code.cashstoreitemwidget.cs.46");
            }
			else if (schema.bonus > 0) {
				// A type with no case here, such as honormerc, keeps its old bonus text when its
				// bonus is positive.
				switch (productType) {
				case ProductType.energy:
					bonusLabel.text = string.Format(Localizer.LT("code.cashstoreitemwidget.cs.14"), schema.bonus);
					break;
				case ProductType.gold:
					bonusLabel.text = string.Format(Localizer.LT("code.cashstoreitemwidget.cs.15"), schema.bonus);
					break;
				case ProductType.crystal:
					bonusLabel.text = string.Format(Localizer.LT("code.cashstoreitemwidget.cs.16"), schema.bonus);
					break;
                case ProductType.monthcard:
                    // Month-card text takes duration as the first argument and bonus as the
                    // second; ShowEventInfo formats its notice the same way.
                    bonusLabel.text = string.Format(Localizer.LT("code.cashstoreitemwidget.cs.58"), schema.duration, schema.bonus);
                    break;
				case ProductType.fastplay:
					bonusLabel.text = string.Format(Localizer.LT("code.cashstoreitemwidget.cs.17"), schema.bonus);
					break;
				case ProductType.fastgold:
				case ProductType.fastmexp:
				case ProductType.fastmdrop:
					// Bonus hours become milliseconds as in the amount label, e.g. a bonus of 1
					// gives 3,600,000.
					bonusLabel.text = string.Format(Localizer.LT("code.cashstoreitemwidget.cs.18"), TimeUtil.GetRemainTimeString(schema.bonus * 60 * (long)(60 * 1000), true));
					break;
				}
			} else {
				// With no positive bonus, the label gets the same fixed text and tint as
				// SetAsHonorMerc.
				bonusLabel.text = Localizer.LT("code.cashstoreitemwidget.cs.1");
				Color c = new Color(0.7921569f, 0.7882353f, 0.6901961f);         // 후광색 설정
				bonusLabel.GetComponent<TweenColor>().color = c;
				TweenColor.Begin(bonusLabel.gameObject, 0.03f, c);
			}
		}
    }

    /// <summary>
    /// Every ProductType value maps to one flow. Crystal and monthcard share BuyCrystal, which
    /// later picks the server call from productType.
    /// </summary>
    public void Buy()
    {
        if (productType == ProductType.crystal || productType == ProductType.monthcard)
        {
            BuyCrystal();
        }
        else if (productType == ProductType.gold)
        {
            BuyGold();
        }
        else if (productType == ProductType.energy)
        {
            BuyEnergy();
        }
        else if (productType == ProductType.fastplay)
        {
            BuyFastPlay();
        }
        else if (productType == ProductType.fastgold)
        {
            BuyFastGold();
        }
        else if (productType == ProductType.fastmexp)
        {
            BuyFastMExp();
        }
        else if (productType == ProductType.fastmdrop)
        {
            BuyFastMDrop();
        }
        else if (productType == ProductType.honormerc)
        {
            GoToHonorPub();
        }
        else if (productType == ProductType.blueprint)
        {
            BuyBlueprint();
        }
    }

    /// <summary>
    /// Builds the chain from its end backwards. buyCallback handles the final server result,
    /// generateOrderNumberCallback passes the new order number to NtCheckOrder, and
    /// eventInfoCallback logs in if needed and requests the order number. If the store has an event
    /// for this product, the server's limit check runs first. The flow then continues after the
    /// event info window, or, on a non-OK response, only after the player confirms a message.
    /// </summary>
    void BuyCrystal()
    {        
        GameRequestCallback buyCallback = new GameRequestCallback(
            delegate (ResponseType responseType, JsonData data)
            {
                if (responseType == ResponseType.OK)
                {
                    // VIP fields are optional in the response and are copied only when present.
                    if (data.Contains("newVipLevel"))
                    {
                        Session.Instance.teamInfo.vipLevel = (int)data["newVipLevel"];
                    }
                    if (data.Contains("newVipExp"))
                    {
                        Session.Instance.teamInfo.vipExp = (int)data["newVipExp"];
                    }

                    // Read before the session total is overwritten, so the gain can be computed
                    // below.
                    int newCrystal = (int)data["newCrystal"];

                    // Gift mails are appended to the session list and re-sorted; the mail badge is
                    // refreshed only when the camp scene is loaded.
                    JsonData giftMailsData = data.OptArray("giftMails");
                    if (giftMailsData != null && giftMailsData.Count > 0)
                    {
                        var mails = Serialize.deserializeListFromJson<MailSchema>(giftMailsData);
                        if (mails != null)
                        {
                            for (int i = 0; i < mails.Count; i++)
                            {
                                Session.Instance.teamInfo.mailList.Add(mails[i]);
                            }
                            Session.Instance.teamInfo.sortMailByTime();

                            if (SceneLoader.Instance.CurrentSceneType == SceneType.Camp)
                            {
                                MainScene.Instance.InvalidateMailBadge();
                            }
                        }
                    }

                    // The gain is the difference from the old session value, e.g. 100 before and
                    // 400 returned gives 300. It must be taken before the next line replaces the
                    // old value.
                    int addedCrystal = newCrystal - Session.Instance.teamInfo.crystal;
                    Session.Instance.teamInfo.crystal = newCrystal;
                    InfoBar.Refresh();
                    VipLevelWidget.Refresh();

                    int formerCrystal = addedCrystal;

                    string noticeMessage = string.Format(Localizer.LT("code.cashstoreitemwidget.cs.20"), formerCrystal);
                    // The extra line is added only when gift mails arrived.
                    if(giftMailsData != null && giftMailsData.Count > 0) {
                        noticeMessage += Localizer.LT("code.cashstoreitemwidget.cs.21");
                    }
                    NoticeWindow.Show(noticeMessage, NoticeWindow.NoticeType.Crystal);

                    // Looks the event up by schema.productId, not by the productId field.
                    ServiceEventScheduleSchema eventInfo = CashStoreWindow.ActiveWindow.GetEventInfoForProductId(schema.productId);

					if (eventInfo != null) {
						// Counts this purchase locally. Once the count reaches the per-team limit
						// (with a limit of 1, after the first buy), the event is dropped from the
						// window and SetSchema rebuilds this widget without its banner.
						eventInfo.data.iapEventParticipatedNum += 1;
						if (eventInfo.data.iapEventParticipatedNum >= eventInfo.data.iapEventLimitPerTeam) {
							CashStoreWindow.ActiveWindow.RemoveEventInfoForProductId(schema.productId);
							SetSchema(schema);
						}
					}

                    return true;
                }
                else
                {
                    return false;
                }
            }
        );

        GameRequestCallback generateOrderNumberCallback = new GameRequestCallback(
            delegate (ResponseType responseType, JsonData data)
            {
                if (responseType == ResponseType.OK)
                {
                    // The same order number is used for the SDK check and for the final server
                    // purchase call.
                    string orderNumber = (string)data["orderNumber"];

                    NtCheckOrder(orderNumber, buyCallback);

                    return true;
                }
                else
                {
                    return false;
                }
            }
        );

        CashStoreEventInfoWindowCallback eventInfoCallback = new CashStoreEventInfoWindowCallback(
          delegate ()
          {

              // Without an SDK login, a progress window stays up until onLoginDone fires. Code 0
              // continues to the order number request; any other code shows an error and ends the
              // flow.
              if (!BrivoRix.Unity3d.SdkU3d.hasLogin())
              {
                  GameObject prog = ProgressWindow.ShowExclusive(Localizer.LT("code.cashstoreitemwidget.cs.55"));

                  // 로그인 응답
                  BrivoRix.Unity3d.SdkU3d.onLoginDone = delegate (int code, string data, string uid, string session)
                  {
                      // 로딩 인디케이터 숨기기
                      ProgressWindow.HideExclusive(prog);

                      if (code == 0)
                      {
                          GameClient.Instance.GenerateOrderNumber(productId, generateOrderNumberCallback);
                      }
                      else
                      {
                          NoticeWindow.Show(Localizer.LT("code.cashstoreitemwidget.cs.56"), NoticeWindow.NoticeType.Error);
                      }
                  };
                  // The handler is assigned before ntLogin is called so that the response is
                  // caught.
                  BrivoRix.Unity3d.SdkU3d.ntLogin();
              }
              else
              {
                  // Already logged in, so the order number is requested right away.
                  GameClient.Instance.GenerateOrderNumber(productId, generateOrderNumberCallback);
              }
          }
        );

        // The event's _id is sent with productId for the server's limit check.
        ServiceEventScheduleSchema eventInfo = CashStoreWindow.ActiveWindow.GetEventInfoForProductId(productId);

        if (eventInfo != null)
            GameClient.Instance.CheckIapEventLimit(productId, eventInfo._id,
                new GameRequestCallback(delegate (ResponseType responseType, JsonData data)
                {
                    if (responseType == ResponseType.OK)
                    {
                        // The purchase continues only when the event info window invokes its
                        // callback.
                        CashStoreEventInfoWindow.Show(eventInfo, new CashStoreEventInfoWindowCallback(
                            delegate ()
                            {
                                eventInfoCallback();
                            }));
                    }
                    else
                    {
                        // A non-OK limit check still lets the player go on if they press OK.
                        MessageWindow.Show(Localizer.LT("code.cashstoreitemwidget.cs.23"),
                            (MessageWindowResultType result) =>
                            {
                                if (result == MessageWindowResultType.OK)
                                {
                                    eventInfoCallback();
                                }
                            });
                    }
                    // This handler returns true for OK and non-OK responses alike.
                    return true;
                }));
        else
            eventInfoCallback();
    }

    /// <summary>
    /// Shows an exclusive progress window, records the order in the _temp fields, starts the
    /// three-second retry coroutine, installs the SDK's onOrderCheck handler and then asks the SDK
    /// to check the order. Each call replaces the previous onOrderCheck handler, so only the latest
    /// attempt's handler runs.
    /// </summary>
    void NtCheckOrder(string orderNumber, GameRequestCallback buyCallback)
    {
        GameObject prog = ProgressWindow.ShowExclusive(Localizer.LT("code.cashstoreitemwidget.cs.53"));

        _tempOrderNumber = orderNumber;
        _tempBuyCallback = buyCallback;
        _tempProgressWindow = prog;

        // Started by name, so that StopCoroutine with the same string in the SDK handler can end
        // it; Unity stops string-started coroutines only that way.
        StartCoroutine("ReserveCancelOrderCheck");

        BrivoRix.Unity3d.SdkU3d.onOrderCheck = delegate (int code, JsonData orderInfo)
        {
            // Clearing _tempProgressWindow tells a pending retry that the check has been answered.
            _tempOrderNumber = null;
            _tempBuyCallback = null;
            _tempProgressWindow = null;

            StopCoroutine("ReserveCancelOrderCheck");

            // 로딩 인디케이터 숨기기
            ProgressWindow.HideExclusive(prog);

            // Codes 1 and 2 both go on to the server purchase; any other code shows an error and
            // ends the flow. A productType other than crystal or monthcard makes neither server
            // call.
            if (code == 1 || code == 2)
            {
                if (productType == CashStoreItemWidget.ProductType.crystal)
                    GameClient.Instance.BuyCrystalWithUniCash(productId, orderNumber, null, null, false, buyCallback);
                else if(productType == CashStoreItemWidget.ProductType.monthcard)
                    GameClient.Instance.BuyMonthCardWithUniCash(productId, orderNumber, null, null, false, buyCallback);
            }
            else
            {
                NoticeWindow.Show(Localizer.LT("code.cashstoreitemwidget.cs.54"), NoticeWindow.NoticeType.Error);
            }
        };

        // Falls back to the string "0" when the current server is not in the list.
        GameServerInfo serverInfo = ServerList.Instance.GetServerInfo(Session.CurrentServerName);
        string serverId = serverInfo != null ? serverInfo.serverName : "0";

        // User info is uploaded to the SDK only for this one channel, and before the order check.
        if (BrivoRix.Unity3d.SdkU3d.getChannel() == "uc_platform")
        {
            // UserInfo 초기화
            BrivoRix.Unity3d.SdkU3d.setUserInfo("USERINFO_UID", Session.Instance.UserId);
            BrivoRix.Unity3d.SdkU3d.setUserInfo("USERINFO_NAME", Session.Instance.TeamName);
            BrivoRix.Unity3d.SdkU3d.setUserInfo("USERINFO_GRADE", Session.Instance.teamInfo.level.ToString());
            BrivoRix.Unity3d.SdkU3d.setUserInfo("USERINFO_HOSTID", "0");
            BrivoRix.Unity3d.SdkU3d.setUserInfo("USERINFO_HOSTNAME", serverId);
            BrivoRix.Unity3d.SdkU3d.ntUpLoadUserInfo();
        }

        // 서버로부터 받은 접속 토큰을 전달해 UniSdk 가 주문에 대한 유효성 검증에 사용하도록 한다.
        string accessToken = BrivoRix.Unity3d.SdkU3d.getPropStr("_ACCESS_TOKEN");
        // The access token is put in orderEtc only when it is non-empty.
        BrivoRix.Unity3d.NtOrderInfo info = new BrivoRix.Unity3d.NtOrderInfo();
        info.productId = productId;
        info.orderId = orderNumber;
        if (!string.IsNullOrEmpty(accessToken))
            info.orderEtc = accessToken;
        // The SDK's answer arrives later through onOrderCheck.
        BrivoRix.Unity3d.SdkU3d.ntCheckOrder(info);
    }

    /// <summary>
    /// After three seconds, if the SDK handler has not cleared _tempProgressWindow, hides that
    /// progress window and calls NtCheckOrder again with the saved order. That call starts a new
    /// coroutine, so the check repeats every three seconds until the SDK answers.
    /// </summary>
    IEnumerator ReserveCancelOrderCheck()
    {
        yield return new WaitForSeconds(3.0f);

        // 주문이 완료되면 종료
        if(_tempProgressWindow == null)
            yield break;

        // 로딩 인디케이터 숨기기
        ProgressWindow.HideExclusive(_tempProgressWindow);        

        // Re-running NtCheckOrder shows a fresh progress window and reinstalls the SDK handler.
        NtCheckOrder(_tempOrderNumber, _tempBuyCallback);
    }

    void BuyGold()
    {
        // amount + bonus is shown in the confirmation and success texts, e.g. 1,000 plus 100 shows
        // 1,100. The session values come from the server response, not from this sum.
        int totalAmount = schema.amount + schema.bonus;
        string message = string.Format(Localizer.LT("code.cashstoreitemwidget.cs.24"), schema.priceCrystal.ToString("N0"), totalAmount.ToString("N0"));

        MessageWindow.Show(message,
            (MessageWindowResultType result) =>
            {
                if (result == MessageWindowResultType.OK)
                {
                    GameRequestCallback buyCallback = new GameRequestCallback(
                        delegate (ResponseType responseType, JsonData data)
                        {
                            if (responseType == ResponseType.OK)
                            {
                                // Server totals replace the session values directly.
                                int newGold = (int)data["newGold"];
                                int newCrystal = (int)data["newCrystal"];
                                Session.Instance.teamInfo.gold = newGold;
                                Session.Instance.teamInfo.crystal = newCrystal;
                                InfoBar.Refresh();

                                NoticeWindow.Show(string.Format(Localizer.LT("code.cashstoreitemwidget.cs.25"), totalAmount.ToString("N0")), NoticeWindow.NoticeType.Gold);

                                return true;
                            }
                            else
                            {
                                return false;
                            }
                        }
                    );
                    GameClient.Instance.BuyGoldWithCrystal(productId, buyCallback);
                }
            });
    }

    void BuyEnergy()
    {
        int totalAmount = schema.amount + schema.bonus;
        // If neither the crystal price nor the honor price is positive, the confirmation message
        // stays empty.
        string message = string.Empty;
        if (schema.priceCrystal > 0)
			message = string.Format(Localizer.LT("code.cashstoreitemwidget.cs.26"), schema.priceCrystal.ToString("N0"), totalAmount.ToString("N0"));
		else if (schema.priceHonorPoint > 0)
			message = string.Format(Localizer.LT("code.cashstoreitemwidget.cs.27"), schema.priceHonorPoint.ToString("N0"), totalAmount.ToString("N0"));

        MessageWindow.Show(message,
            (MessageWindowResultType result) =>
            {
                if (result == MessageWindowResultType.OK)
                {
                    GameRequestCallback buyCallback = new GameRequestCallback(
                        delegate (ResponseType responseType, JsonData data)
                        {
                            if (responseType == ResponseType.OK)
                            {
                                int newEnergy = (int)data["newEnergy"];
                                int newCrystal = (int)data["newCrystal"];
                                // Honor point and crystal totals are both copied, because the
                                // price can be paid in either.
                                int newHonorPoint = (int)data["newHonorPoint"];
                                Session.Instance.teamInfo.curEnergy = newEnergy;
                                Session.Instance.teamInfo.crystal = newCrystal;
                                Session.Instance.teamInfo.honorPoint = newHonorPoint;
                                InfoBar.Refresh();

								NoticeWindow.Show(string.Format(Localizer.LT("code.cashstoreitemwidget.cs.28"), totalAmount.ToString("N0")), NoticeWindow.NoticeType.Info);

                                // An optional rewardInfo in the response is applied through the
                                // session's battle reward path.
                                if (data.Contains("rewardInfo"))
                                {
                                    var reward = Serialize.deserializeFromJson<Core.Reward.RewardInfo>(data["rewardInfo"].ToJson(false, true));
                                    if (reward != null)
                                    {
                                        Session.Instance.applyBattleReward(reward);
                                    }
                                }
                                
                                return true;
                            }
                            else
                            {
                                return false;
                            }
                        }
                    );
                    GameClient.Instance.BuyEnergyWithCrystal(productId, buyCallback);
                }
            });
    }

    void BuyFastPlay()
    {
        int totalAmount = schema.amount + schema.bonus;
        string message = string.Empty;
        if (schema.priceCrystal > 0)
			message = string.Format(Localizer.LT("code.cashstoreitemwidget.cs.29"), schema.priceCrystal.ToString("N0"), totalAmount.ToString("N0"));
		else if (schema.priceHonorPoint > 0)
			message = string.Format(Localizer.LT("code.cashstoreitemwidget.cs.30"), schema.priceHonorPoint.ToString("N0"), totalAmount.ToString("N0"));

        MessageWindow.Show(message,
            (MessageWindowResultType result) =>
            {
                if (result == MessageWindowResultType.OK)
                {
                    GameRequestCallback buyCallback = new GameRequestCallback(
                        delegate (ResponseType responseType, JsonData data)
                        {
                            if (responseType == ResponseType.OK)
                            {
                                // The server sends the new expiry as a long, and it replaces the
                                // stored fast play expiry.
                                long newFastPlayExpireTime = (long)data["newFastPlayExpireTime"];
                                int newCrystal = (int)data["newCrystal"];
                                int newHonorPoint = (int)data["newHonorPoint"];
                                Session.Instance.teamInfo.fastPlayExpireTime = newFastPlayExpireTime;
                                Session.Instance.teamInfo.crystal = newCrystal;
                                Session.Instance.teamInfo.honorPoint = newHonorPoint;
                                InfoBar.Refresh();

                                NoticeWindow.Show(string.Format(Localizer.LT("code.cashstoreitemwidget.cs.31"), totalAmount.ToString("N0")), NoticeWindow.NoticeType.Info);
                                return true;
                            }
                            else
                            {
                                return false;
                            }
                        }
                    );
                    GameClient.Instance.BuyFastPlayWithCrystal(productId, buyCallback);
                }
            });
    }

    void BuyFastGold()
    {
        int totalAmount = schema.amount + schema.bonus;
        // The confirmation shows the crystal price, the rate and the total hours as a duration.
        // Below that come a heading in NGUI color tags and the item types from schema.type as a
        // comma-separated list.
        string message = string.Format(Localizer.LT("code.cashstoreitemwidget.cs.32"), schema.priceCrystal.ToString("N0"), Util.GetMultiplierString(schema.rate), TimeUtil.GetRemainTimeString(totalAmount * 60 * (long)(60 * 1000), true));
        message += "\n\n[FF0000]" + Localizer.LT("code.cashstoreitemwidget.cs.39") + "[-]\n";
        message += FastItemTypeFlag.CommaSeperatedString(schema.type, true);

		MessageWindow.Show(message,
            (MessageWindowResultType result) =>
            {
                if (result == MessageWindowResultType.OK)
                {
                    GameRequestCallback buyCallback = new GameRequestCallback(
                        delegate (ResponseType responseType, JsonData data)
                        {
                            if (responseType == ResponseType.OK)
                            {
                                long newFastGoldExpireTime = (long)data["newFastGoldExpireTime"];
                                // Rate and type come from the server, but the success notice still
                                // formats schema.rate and totalAmount.
                                int newFastGoldRate = (int)data["newFastGoldRate"];
								int newFastGoldType = (int)data["newFastGoldType"];
                                int newCrystal = (int)data["newCrystal"];
                                Session.Instance.teamInfo.fastGoldExpireTime = newFastGoldExpireTime;
                                Session.Instance.teamInfo.fastGoldRate = newFastGoldRate;
								Session.Instance.teamInfo.fastGoldType = newFastGoldType;
                                Session.Instance.teamInfo.crystal = newCrystal;
                                InfoBar.Refresh();

                                NoticeWindow.Show(string.Format(Localizer.LT("code.cashstoreitemwidget.cs.33"), Util.GetMultiplierString(schema.rate), TimeUtil.GetRemainTimeString(totalAmount * 60 * (long)(60 * 1000), true)), NoticeWindow.NoticeType.Info);
                                return true;
                            }
                            else
                            {
                                return false;
                            }
                        }
                    );
                    GameClient.Instance.BuyFastGoldWithCrystal(productId, buyCallback);
                }
            });
    }

    void BuyFastMExp()
    {
        int totalAmount = schema.amount + schema.bonus;
        // Same message layout as BuyFastGold, with this product's text keys.
        string message = string.Format(Localizer.LT("code.cashstoreitemwidget.cs.34"), schema.priceCrystal.ToString("N0"), Util.GetMultiplierString(schema.rate), TimeUtil.GetRemainTimeString(totalAmount * 60 * (long)(60 * 1000), true));
        message += "\n\n[FF0000]" + Localizer.LT("code.cashstoreitemwidget.cs.39") + "[-]\n";
        message += FastItemTypeFlag.CommaSeperatedString(schema.type, true);

		MessageWindow.Show(message,
            (MessageWindowResultType result) =>
            {
                if (result == MessageWindowResultType.OK)
                {
                    GameRequestCallback buyCallback = new GameRequestCallback(
                        delegate (ResponseType responseType, JsonData data)
                        {
                            if (responseType == ResponseType.OK)
                            {
                                // Same kind of server fields as BuyFastGold, under the MExp names.
                                long newFastMExpExpireTime = (long)data["newFastMExpExpireTime"];
                                int newFastMExpRate = (int)data["newFastMExpRate"];
								int newFastMExpType = (int)data["newFastMExpType"];
                                int newCrystal = (int)data["newCrystal"];
                                Session.Instance.teamInfo.fastMExpExpireTime = newFastMExpExpireTime;
                                Session.Instance.teamInfo.fastMExpRate = newFastMExpRate;
								Session.Instance.teamInfo.fastMExpType = newFastMExpType;
                                Session.Instance.teamInfo.crystal = newCrystal;
                                InfoBar.Refresh();

                                NoticeWindow.Show(string.Format(Localizer.LT("code.cashstoreitemwidget.cs.35"), Util.GetMultiplierString(schema.rate), TimeUtil.GetRemainTimeString(totalAmount * 60 * (long)(60 * 1000), true)), NoticeWindow.NoticeType.Info);
                                return true;
                            }
                            else
                            {
                                return false;
                            }
                        }
                    );
                    GameClient.Instance.BuyFastMExpWithCrystal(productId, buyCallback);
                }
            });
    }

    void BuyFastMDrop()
    {
        int totalAmount = schema.amount + schema.bonus;
        // Same message layout as BuyFastGold, with this product's text keys.
        string message = string.Format(Localizer.LT("code.cashstoreitemwidget.cs.36"), schema.priceCrystal.ToString("N0"), Util.GetMultiplierString(schema.rate), TimeUtil.GetRemainTimeString(totalAmount * 60 * (long)(60 * 1000), true));
        message += "\n\n[FF0000]" + Localizer.LT("code.cashstoreitemwidget.cs.39") + "[-]\n";
        message += FastItemTypeFlag.CommaSeperatedString(schema.type, true);

		MessageWindow.Show(message,
            (MessageWindowResultType result) =>
            {
                if (result == MessageWindowResultType.OK)
                {
                    GameRequestCallback buyCallback = new GameRequestCallback(
                        delegate (ResponseType responseType, JsonData data)
                        {
                            if (responseType == ResponseType.OK)
                            {
                                long newFastMDropExpireTime = (long)data["newFastMDropExpireTime"];
                                int newFastMDropRate = (int)data["newFastMDropRate"];
								int newFastMDropType = (int)data["newFastMDropType"];
                                int newCrystal = (int)data["newCrystal"];
                                Session.Instance.teamInfo.fastMDropExpireTime = newFastMDropExpireTime;
                                Session.Instance.teamInfo.fastMDropRate = newFastMDropRate;
								Session.Instance.teamInfo.fastMDropType = newFastMDropType;
                                Session.Instance.teamInfo.crystal = newCrystal;
                                InfoBar.Refresh();

                                NoticeWindow.Show(string.Format(Localizer.LT("code.cashstoreitemwidget.cs.37"), Util.GetMultiplierString(schema.rate), TimeUtil.GetRemainTimeString(totalAmount * 60 * (long)(60 * 1000), true)), NoticeWindow.NoticeType.Info);
                                return true;
                            }
                            else
                            {
                                return false;
                            }
                        }
                    );
                    GameClient.Instance.BuyFastMDropWithCrystal(productId, buyCallback);
                }
            });
    }

    void BuyBlueprint()
    {
        // Picks the text for rouletteType 0 to 2, as in SetSchema; any other value leaves an empty
        // string in the message.
        string strRouletteType = string.Empty;
        if (schema.rouletteType == 0)
            strRouletteType = Localizer.LT("code.cashstoreitemwidget.cs.43");
        else if (schema.rouletteType == 1)
            strRouletteType = Localizer.LT("code.cashstoreitemwidget.cs.44");
        else if (schema.rouletteType == 2)
            strRouletteType = Localizer.LT("code.cashstoreitemwidget.cs.45");

        // Only priceGold is shown here, and the purchase goes through BuyBlueprintWithGold.
        string message = string.Format(Localizer.LT("code.cashstoreitemwidget.cs.50"),
            schema.priceGold.ToString("N0"), strRouletteType);
        MessageWindow.Show(message,
            (MessageWindowResultType result) =>
            {
                if (result == MessageWindowResultType.OK)
                {
                    GameRequestCallback buyCallback = new GameRequestCallback(
                        delegate (ResponseType responseType, JsonData data)
                        {
                            if (responseType == ResponseType.OK)
                            {
                                int newGold = (int)data["newGold"];
                                var item = Serialize.deserializeFromJson<Core.ItemSchema>(
                                    data["addedItem"].ToJson(false, true));

                                Session.Instance.teamInfo.gold = newGold;
                                InfoBar.Refresh();

                                // The single added item is wrapped in a list for applyItemRewards.
                                // The first merged entry supplies the type and count for
                                // RewardWindow, whose close callback does nothing.
                                var items = new System.Collections.Generic.List<Core.ItemSchema>();
                                items.Add(item);
                                var mergedItems = Session.Instance.applyItemRewards(items);

                                RewardWindow.Show_Item(mergedItems[0].itemType, mergedItems[0].numItems, 
                                    () =>
                                    {
                                    });
                                return true;
                            }
                            else
                            {
                                return false;
                            }
                        }
                    );
                    GameClient.Instance.BuyBlueprintWithGold(productId, buyCallback);
                }
            });
    }

	/// <summary>
	/// After confirmation, closes the store, sets GotchaType 0 on the shared scene params and loads
	/// the Gotcha scene. The params are written before Load so that the scene can read them.
	/// </summary>
	void GoToHonorPub()
	{
		MessageWindow.Show(
			Localizer.LT("code.cashstoreitemwidget.cs.38"),
			(MessageWindowResultType result) => {
				if (result == MessageWindowResultType.OK) {
					CashStoreWindow.Hide();

					GotchaSceneParams param = SceneParam.Instance<GotchaSceneParams>();
					param.GotchaType = 0;
					SceneLoader.Instance.Load(SceneType.Gotcha);
				}
			}
		);
	}

    /// <summary>
    /// Month cards show a large notice with duration and bonus and return. Other products open the
    /// event info window only when the store has an event for productId, and that window's callback
    /// does nothing.
    /// </summary>
    void ShowEventInfo()
    {
        if (productType == ProductType.monthcard)
        {
            string message = string.Format(Localizer.LT("code.cashstoreitemwidget.cs.59"), schema.duration, schema.bonus);
            NoticeWindow.ShowLarge(message, NoticeWindow.NoticeType.Info);
            return;
        }

        ServiceEventScheduleSchema eventInfo = CashStoreWindow.ActiveWindow.GetEventInfoForProductId(productId);

        if (eventInfo != null)
            CashStoreEventInfoWindow.Show(eventInfo, new CashStoreEventInfoWindowCallback(
                delegate ()
                {
                })
            );
    }
}
