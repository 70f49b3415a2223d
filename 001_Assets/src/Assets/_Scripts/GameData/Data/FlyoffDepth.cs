/*
 * Layers a flyoff can be drawn on, from world to popups.
 */
using UnityEngine;

public enum FlyoffDepth
{	
	World,
	Screens,
	Popups
}
