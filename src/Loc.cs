/*
 * Loads the texts of one resource, dropping any loaded before, and looks them up. A key with no
 * text gives back the key itself. The value pattern is greedy, so it runs to the last "; on its
 * line, and a repeated key keeps its later value.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;

// The localised texts: lines of the form "Key" = "Value";
public class Loc
{
	private static Dictionary<string, string> Texts = new Dictionary<string, string>();
	
	public static void LoadResource (string Path)
	{
		Texts.Clear();
		
		TextAsset Asset = (TextAsset)Resources.Load(Path);
		
		foreach (Match Line in Regex.Matches(Asset.text, "^\"(.+?)\"\\s*=\\s*\"(.*)\";", RegexOptions.Multiline))
			Texts[Line.Groups[1].Value] = Line.Groups[2].Value;
	}
	
	public static string L (string Key)
	{
		string Value;
		return Texts.TryGetValue(Key, out Value) ? Value : Key;
	}
}
