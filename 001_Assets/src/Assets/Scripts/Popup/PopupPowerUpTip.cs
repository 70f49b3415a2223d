/*
 * Popup subclass that adds no behaviour beyond what PopupBase defines.
 */
using UnityEngine;

public class PopupPowerUpTip : PopupBase
{
}
