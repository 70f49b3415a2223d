/*
 * Vibrates the handheld device through Handheld.Vibrate, but only when Main.VibrationOn is true.
 */
using UnityEngine;

public class AnimEventHandheldVibrate : MonoBehaviour
{
	public void handheld_vibrate()
	{
		if (Main.VibrationOn)
		{
			Handheld.Vibrate();
		}
	}
}
