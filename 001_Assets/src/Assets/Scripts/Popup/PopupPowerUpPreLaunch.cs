/*
 * Uses PopupPowerUpProduct's power-up product offer unchanged under its own type, adding no
 * members.
 */
using UnityEngine;

public class PopupPowerUpPreLaunch : PopupPowerUpProduct
{

}
