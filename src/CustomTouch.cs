/*
 * Holds one touch's finger, position, phase and movement as a serializable class.
 */
using System;
using UnityEngine;

[Serializable]
public class CustomTouch
{
	public int fingerId;
	public Vector2 position;
	public TouchPhase phase;
	public Vector2 delta;
}
