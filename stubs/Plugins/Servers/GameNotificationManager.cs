// Stand-in for the studio's local-notification client: the manager that reports a notification the player
// opened the game from. No OS notification is ever delivered here, so none is ever processed.
using System;

public static class GameNotificationManager
{
	public static event Action<GameNotificationBase> on_game_notification_processed_event;
}
