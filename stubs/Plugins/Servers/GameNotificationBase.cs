// Stand-in for the studio's local-notification client: a notification of one NotificationType, with the player
// resource it grants when opened (possibly none).
public abstract class GameNotificationBase
{
	public NotificationType NotificationType { get; }
	public PlayerResourceChangeData PlayerResource { get; }

}
