// Stand-in for the studio's local-notification client: a notification of one NotificationType, with the player
// resource it grants when opened (possibly none).
public abstract class GameNotificationBase
{
	public NotificationType NotificationType { get; private set; }
	public PlayerResourceChangeData PlayerResource { get; private set; }

	protected GameNotificationBase(NotificationType notification_type, PlayerResourceChangeData player_resource)
	{
		NotificationType = notification_type;
		PlayerResource = player_resource;
	}
}
