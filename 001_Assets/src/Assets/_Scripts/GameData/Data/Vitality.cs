/// <summary>
/// Invulnerable is 0; One to Six take the values 1 to 6.
/// </summary>
public enum Vitality
{
	Invulnerable = 0,

	One = 1,
	Two,
	Three,
	Four,
	Five,
	Six
}
