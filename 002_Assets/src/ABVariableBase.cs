using System.Collections.Generic;

/// <summary>
/// A named A/B test variable. Every variable is registered under its name when it is
/// created, so it can be found by name.
/// </summary>
public abstract class ABVariableBase
{
    #region Fields

    private static Dictionary<string, ABVariableBase> s_variables = new Dictionary<string, ABVariableBase>();

    private string m_name;

    #endregion

    #region Properties

    public string Name
    {
        get { return m_name; }
    }

    #endregion

    #region Methods

    protected ABVariableBase(string name)
    {
        m_name = name;
        s_variables[name] = this;
    }

    /// <summary>
    /// The variable registered under the name, or null.
    /// </summary>
    public static ABVariableBase find(string name)
    {
        ABVariableBase variable;
        return s_variables.TryGetValue(name, out variable) ? variable : null;
    }

    #endregion
}
