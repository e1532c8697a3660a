// Stand-in for the Android in-app billing plug-in: no store is reached and every purchase answers
// unpaid, so nothing is ever bought through it.
using UnityEngine;

public static class IABAndroid
{
	public static void init(string publicKey) { Debug.Log("IABAndroid.init"); }
	public static void restoreTransactions() { Debug.Log("IABAndroid.restoreTransactions: nothing bought"); }
	public static void purchaseProduct(string productId)
	{
		Debug.Log("IABAndroid.purchaseProduct " + productId + ": unpaid");
	}
}
