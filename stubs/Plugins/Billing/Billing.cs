// Stand-in for the app store's billing (Zenmetor.IAP's store side): a purchase is answered unpaid unless a test sets paid.
using System;
using UnityEngine;

namespace Zenmetor.IAP
{
	public static class Billing
	{
		public static bool paid;

		public static void Purchase(string productId, Action<bool> onDone)
		{
			Debug.Log("Billing: Purchase " + productId + (paid ? " paid" : " unpaid"));
			onDone(paid);
		}
	}
}
