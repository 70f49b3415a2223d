/// <summary>
/// What a sortable list row exposes: two names and a sort weight.
/// </summary>
public interface ISortable
{
	string DisplayName { get; }
	string ObjectName { get; }
	
	int SortWeight { get; }
}
