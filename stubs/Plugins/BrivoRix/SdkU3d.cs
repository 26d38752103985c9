// Stand-in for the BrivoRix.Unity3d platform SDK (sign-in and billing). Sign-in signs in one local
// user, whose id is kept in PlayerPrefs and made once; every order check answers that the order is
// not paid.
using System;
using System.Collections.Generic;
using LitJson;
using UnityEngine;

namespace BrivoRix.Unity3d
{
	public static class SdkU3d
	{
		public delegate void LoginDoneHandler(int code, string data, string uid, string session);
		public delegate void OrderCheckHandler(int code, JsonData orderInfo);

		// The order status a check answers with: the SDK's check error, so nothing is paid.
		private const int OrderCheckError = 3;
		private const string UserIdKey = "BrivoRix.LocalUserId";

		public static LoginDoneHandler onLoginDone;
		public static OrderCheckHandler onOrderCheck;

		private static readonly Dictionary<string, string> props = new Dictionary<string, string>();
		private static bool loggedIn;

		public static bool hasLogin()
		{
			return loggedIn;
		}

		public static void ntLogin()
		{
			string uid = PlayerPrefs.GetString(UserIdKey, string.Empty);
			if (string.IsNullOrEmpty(uid))
			{
				uid = Guid.NewGuid().ToString("N");
				PlayerPrefs.SetString(UserIdKey, uid);
				PlayerPrefs.Save();
			}
			string session = Guid.NewGuid().ToString("N");
			loggedIn = true;
			props["UIN"] = uid;
			props["SESSION"] = session;
			if (onLoginDone != null)
			{
				onLoginDone(0, string.Empty, uid, session);
			}
		}

		public static void ntLogout()
		{
			loggedIn = false;
			props.Clear();
		}

		public static string getChannel()
		{
			return "local";
		}

		public static string getPropStr(string key)
		{
			string value;
			return props.TryGetValue(key, out value) ? value : string.Empty;
		}

		public static void setPropStr(string key, string value)
		{
			props[key] = value;
		}

		public static void setUserInfo(string key, string value)
		{
			props[key] = value;
		}

		public static void ntUpLoadUserInfo()
		{
		}

		public static void ntCheckOrder(NtOrderInfo info)
		{
			JsonData orderInfo = new JsonData();
			orderInfo["productId"] = info.productId;
			orderInfo["orderId"] = info.orderId;
			orderInfo["orderStatus"] = OrderCheckError;
			if (onOrderCheck != null)
			{
				onOrderCheck(OrderCheckError, orderInfo);
			}
		}
	}

	public class NtOrderInfo
	{
		private static readonly Dictionary<string, NtOrderInfo> products = new Dictionary<string, NtOrderInfo>();

		public string productId;
		public string productName;
		public float price;
		public int eRatio;
		public string orderId;
		public string orderEtc;

		public static bool hasProduct(string productId)
		{
			return products.ContainsKey(productId);
		}

		public static void regProduct(string productId, string productName, float price, int eRatio)
		{
			products[productId] = new NtOrderInfo { productId = productId, productName = productName, price = price, eRatio = eRatio };
		}
	}
}
