/// <summary>
/// Shows the power-up product offer, and opens PopupLevelReady as soon as this popup starts
/// closing.
/// </summary>
public class PopupPowerUpPreLevel : PopupPowerUpProduct
{
	// Methods
	protected override void on_dismiss_start()
	{
		base.on_dismiss_start();
		MonoBehaviourSingleton<PopupManager>.Instance.get<PopupLevelReady>().show();
	}
}
