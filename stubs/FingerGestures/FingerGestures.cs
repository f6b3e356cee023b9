// Stand-in for FingerGestures: the pinch gesture that its recognizer sends as OnPinch, and the
// conversion of a distance in pixels to centimetres by the screen's dpi.
using UnityEngine;

public class Gesture
{
}

public class PinchGesture : Gesture
{
	/// <summary>
	/// How far the fingers moved apart since the last event, in pixels.
	/// </summary>
	public float Delta { get; set; }
}

public static class DistanceUnitExtensions
{
	public static float Centimeters(this float pixels)
	{
		return pixels / Screen.dpi * 2.54f;
	}
}
