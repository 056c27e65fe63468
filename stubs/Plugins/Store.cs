// Stand-ins for the store plug-in (PurchaseManager, PurchaseCompleteHandler) and the share plug-in
// (SocialManager). This store never takes a payment: every purchase is answered unpaid on the next frame.
using UnityEngine;

public delegate void PurchaseCompleteHandler(string token, int quantity, object receipt, bool success);

public static class PurchaseManager
{
	/// <summary>The store's answer. Only test code changes these; a start, the host and the game never do.</summary>
	public static bool answerSuccess;
	public static object answerReceipt;

	public static void PurchaseItem(string token, int quantity, PurchaseCompleteHandler onComplete)
	{
		bool success = answerSuccess;
		object receipt = answerReceipt;
		Engine.Print("store: purchase " + token + (success ? " paid" : " not paid"));
		Engine.Post(() => onComplete(token, quantity, receipt, success));
	}
}

public static class SocialManager
{
	public static void ShareURL(string message, string url, bool useFacebook)
	{
		Engine.Print("share: " + message + " " + url);
	}
}
