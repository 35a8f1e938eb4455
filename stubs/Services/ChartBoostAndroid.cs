// Stand-in for the Chartboost ads plug-in for Android: no ad network. A cached interstitial is shown, printed,
// and the next one cached, as Chartboost caches by itself after a show.
using UnityEngine;

public static class ChartBoostAndroid
{
	private static bool Cached;
	
	public static void init (string AppID, string AppSignature) { Debug.Log("Chartboost: init " + AppID); }
	public static void onStart () { }
	public static void cacheInterstitial (string Location) { Cached = true; }
	public static bool hasCachedInterstitial (string Location) { return Cached; }
	
	public static void showInterstitial (string Location)
	{
		if (Cached) Debug.Log("Chartboost: interstitial shown");
	}
}
