// Stand-in for the app store's in-app billing (Google Play) that BrainsssIAP buys through.
// It answers every purchase at once, UNPAID, unless a test sets AnswerPaid.
using System;
using UnityEngine;

public static class AppStore
{
	// Test hook only: no start or setting sets it.
	public static bool AnswerPaid = false;

	public static void Open()
	{
		Debug.Log("[AppStore] open");
	}

	public static void RequestProducts(string[] p_productIds)
	{
		Debug.Log("[AppStore] products asked: " + string.Join(", ", p_productIds));
	}

	public static void Purchase(string p_productId, Action<bool, string> p_done)
	{
		bool l_paid = AnswerPaid;
		Debug.Log("[AppStore] purchase " + p_productId + (l_paid ? ": paid" : ": not paid"));
		p_done(l_paid, l_paid ? "Purchase completed" : "Purchase not completed");
	}
}
