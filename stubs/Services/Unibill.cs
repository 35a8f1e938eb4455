// Stand-in for the Unibill billing plug-in: no store, no payment. Like a store it answers on a later frame,
// and it answers unpaid: a purchase fails, and a restore brings nothing back.
using System;
using System.Collections;
using UnityEngine;

public enum UnibillState { SUCCESS, SUCCESS_WITH_ERRORS, CRITICAL_ERROR }

public class PurchasableItem
{
	public string Id;
}

public class Unibiller : MonoBehaviour
{
	public static event Action<UnibillState> onBillerReady;
	public static event Action<PurchasableItem> onPurchaseComplete;
	public static event Action<PurchasableItem> onPurchaseCancelled;
	public static event Action<PurchasableItem> onPurchaseFailed;
	public static event Action<bool> onTransactionsRestored;
	
	public static void Initialise ()
	{
		Later(() => onBillerReady?.Invoke(UnibillState.SUCCESS));
	}
	
	public static void initiatePurchase (string ItemID)
	{
		Later(() => onPurchaseFailed?.Invoke(new PurchasableItem { Id = ItemID }));
	}
	
	public static void restoreTransactions ()
	{
		Later(() => onTransactionsRestored?.Invoke(true));
	}
	
	private static void Later (Action Answer)
	{
		Unibiller Store = new GameObject("Unibill").AddComponent<Unibiller>();
		Store.StartCoroutine(Store.Answering(Answer));
	}
	
	private IEnumerator Answering (Action Answer)
	{
		yield return null;
		Answer();
	}
}

namespace Unibill
{
	public class Biller
	{
		public static Biller getConfig () { return new Biller(); }
		
		public Impl.BillingPlatform CurrentPlatform = Impl.BillingPlatform.GooglePlay;
	}
}

namespace Unibill.Impl
{
	public enum BillingPlatform { GooglePlay, AmazonAppstore }
}
