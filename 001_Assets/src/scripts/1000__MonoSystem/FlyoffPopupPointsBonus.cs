/// <summary>
/// Bonus variant of the points flyoff, with the same particle handling.
/// </summary>
public class FlyoffPopupPointsBonus : FlyoffPopupPoints
{}
