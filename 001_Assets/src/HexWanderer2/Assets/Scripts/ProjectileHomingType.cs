public enum ProjectileHomingType
{
	Invalid = -1,
	PinPoint = 0, // flight path updates to be dead-on
	Approximately = 1 // flight path updates to be mostly on-target
}
