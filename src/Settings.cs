/*
 * Reads the screen, language and device values into static fields in Awake, for other code to read
 * later.
 */
using System;
using UnityEngine;

public class Settings : MonoBehaviour
{
	public static float DPI;
	public static int Scale;
	public static string Suffix;
	public static string Language;
	public static string DeviceID;
	
	public virtual void Awake ()
	{
		DPI			= Screen.dpi;
		// Integer division rounds heights down, and any height under 320 gives 1.
		Scale		= Math.Max(Screen.height / 320, 1); // 2 for the 960x640 layout
		Suffix		= "";
		Language	= Application.systemLanguage.ToString();
		DeviceID	= SystemInfo.deviceUniqueIdentifier;
	}
}
