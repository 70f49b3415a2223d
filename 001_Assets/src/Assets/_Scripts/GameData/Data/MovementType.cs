/// <summary>
/// Movement patterns; Patrol is 1, so zero names no member.
/// </summary>
public enum MovementType
{
	Invalid = -1,

	Patrol = 1,

	EightDirectionWander = 2,
	FourDirectionWander = 3
}
