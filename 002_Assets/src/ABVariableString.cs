/// <summary>
/// A string A/B variable; the base constructor takes its name and default value.
/// </summary>
public class ABVariableString : ABVariable<string>
{
    public ABVariableString(string name, string default_value) : base(name, default_value)
    {
    }
}
