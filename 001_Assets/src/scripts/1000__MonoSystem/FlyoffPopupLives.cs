/// <summary>
/// Lives flyoff, registered to its resource through FlyoffPlayerResource.
/// </summary>
public class FlyoffPopupLives : FlyoffPlayerResource
{}
