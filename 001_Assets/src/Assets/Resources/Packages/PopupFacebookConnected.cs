/*
 * Popup with no behaviour beyond PopupBase; PopupFacebookConnecting shows it when the cloud load
 * completes.
 */
using UnityEngine;

public class PopupFacebookConnected : PopupBase
{
}
