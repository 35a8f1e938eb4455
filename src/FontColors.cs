/*
 * Pairs a name with a colour in a serializable class.
 */
using System;
using UnityEngine;

[Serializable]
public class FontColors
{
	public string Name;
	public Color Col;
}
