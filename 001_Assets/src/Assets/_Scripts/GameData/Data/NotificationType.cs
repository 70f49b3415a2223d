/*
 * Notification kinds: lapsed steps 00–12 at values 0–12, lapsing reminders at 13–14, then Sale at
 * 15 and LivesFull at 16.
 */
using UnityEngine;

public enum NotificationType
{	
	Invalid = -1,

	PlayerLapsed00 = 0,
	PlayerLapsed01,
	PlayerLapsed02,
	PlayerLapsed03,
	PlayerLapsed04,
	PlayerLapsed05,
	PlayerLapsed06,
	PlayerLapsed07,
	PlayerLapsed08,
	PlayerLapsed09,
	PlayerLapsed10,
	PlayerLapsed11,
	PlayerLapsed12,
	PlayerLapsingPrimary,
	PlayerLapsingSecondary,

	Sale,
	LivesFull
}
