using System;
using System.Collections.Generic;
using System.Globalization;

/// <summary>
/// The game's save state: typed values kept by key in the three dictionaries that
/// SaveStateExporter stores (ints, floats and strings). Bools and enums are kept as ints,
/// dates as round-trip strings. The default state is loaded from its file before the first
/// access, and save_game_state writes it back.
/// </summary>
public static class SaveSystem
{
    #region Const

    /// <summary>
    /// Name of the save state loaded before the first access.
    /// </summary>
    private const string DEFAULT_SAVE_FILE_NAME = "BoASave";

    /// <summary>
    /// Format dates are kept in: round-trip, so the ticks and the kind survive a save.
    /// </summary>
    private const string DATE_FORMAT = "o";

    #endregion

    #region Events

    /// <summary>
    /// Raised before a save state is loaded.
    /// </summary>
    public static event Action on_load_game_state_started_event;

    /// <summary>
    /// Raised after a save state is loaded, with whether it loaded.
    /// </summary>
    public static event Action<bool> on_load_game_state_finished_event;

    #endregion

    #region Fields

    static private Dictionary<string, int> s_int_dictionary = new Dictionary<string, int>();
    static private Dictionary<string, float> s_float_dictionary = new Dictionary<string, float>();
    static private Dictionary<string, string> s_string_dictionary = new Dictionary<string, string>();

    /// <summary>
    /// Whether the default save state has been loaded.
    /// </summary>
    static private bool s_is_loaded = false;

    #endregion

    #region Methods

    public static int get_int(string key, int default_value = 0)
    {
        load_if_needed();

        int value;
        return s_int_dictionary.TryGetValue(key, out value) ? value : default_value;
    }

    public static void set_int(string key, int value)
    {
        load_if_needed();

        s_int_dictionary[key] = value;
    }

    public static float get_float(string key, float default_value = 0.0f)
    {
        load_if_needed();

        float value;
        return s_float_dictionary.TryGetValue(key, out value) ? value : default_value;
    }

    public static void set_float(string key, float value)
    {
        load_if_needed();

        s_float_dictionary[key] = value;
    }

    public static bool get_bool(string key, bool default_value)
    {
        return get_int(key, default_value ? 1 : 0) != 0;
    }

    public static void set_bool(string key, bool value)
    {
        set_int(key, value ? 1 : 0);
    }

    public static string get_string(string key, string default_value = "")
    {
        load_if_needed();

        string value;
        return s_string_dictionary.TryGetValue(key, out value) ? value : default_value;
    }

    public static void set_string(string key, string value)
    {
        load_if_needed();

        s_string_dictionary[key] = value;
    }

    public static DateTime get_date(string key, DateTime default_value = default(DateTime))
    {
        load_if_needed();

        string value;
        if (!s_string_dictionary.TryGetValue(key, out value))
        {
            return default_value;
        }

        return DateTime.ParseExact(value, DATE_FORMAT, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
    }

    public static void set_date(string key, DateTime value)
    {
        set_string(key, value.ToString(DATE_FORMAT, CultureInfo.InvariantCulture));
    }

    public static T get_enum<T>(string key, T default_value) where T : struct, Enum
    {
        load_if_needed();

        int value;
        if (!s_int_dictionary.TryGetValue(key, out value))
        {
            return default_value;
        }

        return (T)Enum.ToObject(typeof(T), value);
    }

    public static void set_enum<T>(string key, T value) where T : struct, Enum
    {
        set_int(key, Convert.ToInt32(value));
    }

    /// <summary>
    /// Whether a value is kept under the key. Every value here is kept under its key alone,
    /// which is the layout of SaveKeyType.Other.
    /// </summary>
    public static bool has_key(string key, SaveKeyType key_type = SaveKeyType.Other)
    {
        load_if_needed();

        return s_int_dictionary.ContainsKey(key) || s_float_dictionary.ContainsKey(key) || s_string_dictionary.ContainsKey(key);
    }

    public static void delete_key(string key, SaveKeyType key_type)
    {
        load_if_needed();

        s_int_dictionary.Remove(key);
        s_float_dictionary.Remove(key);
        s_string_dictionary.Remove(key);
    }

    /// <summary>
    /// Deletes every value whose key starts with the prefix.
    /// </summary>
    public static void delete_matching_keys(string prefix)
    {
        load_if_needed();

        delete_matching_keys(s_int_dictionary, prefix);
        delete_matching_keys(s_float_dictionary, prefix);
        delete_matching_keys(s_string_dictionary, prefix);
    }

    /// <summary>
    /// Deletes every value and the save files of the state.
    /// </summary>
    public static void delete_all(string save_file_name)
    {
        load_if_needed();

        s_int_dictionary.Clear();
        s_float_dictionary.Clear();
        s_string_dictionary.Clear();

        SaveStateExporter.delete_save_files(save_file_name);
    }

    /// <summary>
    /// Writes every value to the save file of the state.
    /// </summary>
    public static void save_game_state(string save_file_name)
    {
        load_if_needed();

        SaveStateExporter.save_game_state_to_file(save_file_name, s_int_dictionary, s_float_dictionary, s_string_dictionary);
    }

    /// <summary>
    /// The values as build_serialized_bytes packs them.
    /// </summary>
    public static byte[] build_serialized_bytes()
    {
        load_if_needed();

        return SaveStateExporter.build_serialized_bytes(s_int_dictionary, s_float_dictionary, s_string_dictionary);
    }

    /// <summary>
    /// Replaces the values with those of a state's encrypted serialized bytes, as a load from file does.
    /// </summary>
    public static void load_game_state_from_data(byte[] data)
    {
        s_is_loaded = true;
        load_game_state(null, data);
    }

    #region Util

    /// <summary>
    /// Loads the default save state the first time the values are reached.
    /// </summary>
    private static void load_if_needed()
    {
        if (s_is_loaded)
        {
            return;
        }

        s_is_loaded = true;
        load_game_state(DEFAULT_SAVE_FILE_NAME);
    }

    /// <summary>
    /// Replaces the values with those of the state's save file, or of the data when given.
    /// </summary>
    private static void load_game_state(string save_file_name, byte[] data = null)
    {
        if (on_load_game_state_started_event != null)
        {
            on_load_game_state_started_event();
        }

        Dictionary<string, int> int_dictionary = new Dictionary<string, int>();
        Dictionary<string, float> float_dictionary = new Dictionary<string, float>();
        Dictionary<string, string> string_dictionary = new Dictionary<string, string>();

        // A state that does not load (no file yet, another file version, corrupt data) holds nothing.
        bool success = (data != null)
            ? SaveStateExporter.load_game_state_from_data(data, ref int_dictionary, ref float_dictionary, ref string_dictionary)
            : SaveStateExporter.load_game_state_from_file(save_file_name, ref int_dictionary, ref float_dictionary, ref string_dictionary);
        if (!success)
        {
            int_dictionary = new Dictionary<string, int>();
            float_dictionary = new Dictionary<string, float>();
            string_dictionary = new Dictionary<string, string>();
        }

        s_int_dictionary = int_dictionary;
        s_float_dictionary = float_dictionary;
        s_string_dictionary = string_dictionary;

        if (on_load_game_state_finished_event != null)
        {
            on_load_game_state_finished_event(success);
        }
    }

    private static void delete_matching_keys<T>(Dictionary<string, T> dictionary, string prefix)
    {
        List<string> keys = new List<string>();
        foreach (string key in dictionary.Keys)
        {
            if (key.StartsWith(prefix, StringComparison.Ordinal))
            {
                keys.Add(key);
            }
        }

        foreach (string key in keys)
        {
            dictionary.Remove(key);
        }
    }

    #endregion
    #endregion
}
