// Stand-in for the native Flurry analytics bridge: no analytics service; the event is printed.
using UnityEngine;

public static class Bridge
{
	public static void FlurryLog (string Event) { Debug.Log("Flurry: " + Event); }
}
