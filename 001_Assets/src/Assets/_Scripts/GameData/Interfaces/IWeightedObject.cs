/// <summary>
/// Requires implementing types to expose a read-only integer Weight.
/// </summary>
public interface IWeightedObject
{
	int Weight { get; }
}
