/*
 * Plain popup, shown from PopupLives when the device is offline.
 */
using UnityEngine;

public class PopupNoInternet : PopupBase
{
}
