public enum ProjectileDirection
{
	Invalid = -1,
	Direct = 0,
	Dumbfire = 1, // same as direct but won't update direction mid-flight
	Homing = 2,
	Random = 4
}
