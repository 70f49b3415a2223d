/// <summary>
/// Requires a settable integer ResourceID on implementing types.
/// </summary>
public interface IPoolResource
{
	int ResourceID { get; set; }
}
