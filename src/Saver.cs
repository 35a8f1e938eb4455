/*
 * Stores every value through PlayerPrefs as a string and parses it back on read, so a key set as
 * one type can be read as another. A missing or unparsable value reads as 0, 0 or false, because
 * TryParse leaves its out value at the default. Floats use the invariant culture both ways, and
 * nothing reaches the disk until Save.
 */
using System.Globalization;
using UnityEngine;

// The save store: every value is kept as text, so that it reads back whichever way it was set
public class Saver
{
	public static void Set (string Key, string Value)
	{
		PlayerPrefs.SetString(Key, Value);
	}
	
	public static void Set (string Key, int Value)
	{
		Set(Key, Value.ToString());
	}
	
	public static void Set (string Key, float Value)
	{
		Set(Key, Value.ToString(CultureInfo.InvariantCulture));
	}
	
	public static void Set (string Key, bool Value)
	{
		// bool.ToString gives True or False, which bool.TryParse reads back.
		Set(Key, Value.ToString());
	}
	
	public static string Get (string Key)
	{
		return PlayerPrefs.GetString(Key, "");
	}
	
	public static int GetInt (string Key)
	{
		int Value;
		int.TryParse(Get(Key), out Value);
		return Value;
	}
	
	public static float GetFloat (string Key)
	{
		float Value;
		float.TryParse(Get(Key), NumberStyles.Float, CultureInfo.InvariantCulture, out Value);
		return Value;
	}
	
	public static bool GetBoolean (string Key)
	{
		bool Value;
		bool.TryParse(Get(Key), out Value);
		return Value;
	}
	
	public static void Save ()
	{
		PlayerPrefs.Save();
	}
}
