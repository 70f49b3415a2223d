// Stand-in for the studio's local-notification client (over the OS notification plug-in). There are no OS
// notifications here: the player's on/off choice is kept and nothing is ever scheduled.
public class NotificationsManager
{
	private static NotificationsManager s_instance = null;

	public static NotificationsManager Instance
	{
		get {
			if (s_instance == null) {
				s_instance = new NotificationsManager();
			}
			return s_instance;
		}
	}

	public bool NotificationsEnabled { get; set; } = true;
}
