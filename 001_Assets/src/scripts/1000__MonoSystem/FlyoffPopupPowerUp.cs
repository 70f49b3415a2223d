/// <summary>
/// Power-up popup flyoff that adds nothing to the base flyoff behavior.
/// </summary>
public class FlyoffPopupPowerUp : FlyoffBase
{}
