/*
 * Resolves an A/B variable's value on every read by scanning ABTestManager's list for the first
 * entry with this name and a non-null value. That value is returned as T, either directly or after
 * an invariant-culture conversion. The constructor's default is used when the list is null or
 * nothing matches.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

/// <summary>
/// An A/B test variable with a local default. A value that ABTestManager holds for the
/// variable's name wins over the default.
/// </summary>
public class ABVariable<T> : ABVariableBase
{
    #region Fields

    private T m_default_value;

    #endregion

    #region Properties

    public T Value
    {
        get
        {
            List<ABTestManager.ABVariableData> variable_data = ABTestManager.all_ab_variable_data;
            if (variable_data == null)
            {
                return m_default_value;
            }

            for (int i = 0; i < variable_data.Count; i++)
            {
                ABTestManager.ABVariableData data = variable_data[i];
                // Entries without a value are skipped, so a later entry with the same name can
                // still supply one.
                if (data.LocalName != Name || data.LeanplumValue == null)
                {
                    continue;
                }

                if (data.LeanplumValue is T)
                {
                    return (T)data.LeanplumValue;
                }

                // A value of another type is converted, e.g. the double 3.0 becomes 3 for an int
                // variable. A value that cannot be converted throws.
                return (T)Convert.ChangeType(data.LeanplumValue, typeof(T), CultureInfo.InvariantCulture);
            }

            return m_default_value;
        }
    }

    #endregion

    #region Methods

    public ABVariable(string name, T default_value) : base(name)
    {
        m_default_value = default_value;
    }

    #endregion
}
