/*
 * Music playback states, including fade, duck and lift transitions.
 */
using UnityEngine;

public enum MusicState
{
	Stopped = 0,
	Playing,
	Paused,
	FadingIn,
	FadingOut,
	Ducking,
	Ducked,
	Lifting
}
