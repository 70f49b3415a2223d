/*
 * Reuses PopupOutOfBalls behaviour and adds only the public constant OBJECTIVE_PERCENT.
 */
using UnityEngine;

public class PopupSoClose : PopupOutOfBalls
{
	// XSEC
	public const float OBJECTIVE_PERCENT = 0.9f;
}
