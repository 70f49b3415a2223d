// Stand-in for the studio's cloud-save client. There is no cloud here: the save states posted during this run are
// kept in memory per Facebook user, and `header` lists, per save type, the ids (unix seconds of the post) of the
// signed-in user's states once their header has been loaded. load_save_state hands a copy of the state's bytes to
// SaveSystem, which loads them; a missing state answers OnSaveStateLoadFailedEvent.
using System;
using System.Collections.Generic;
using System.Linq;

public static class GCCloudSaveManager
{
	#region Member Variables

	private static readonly DateTime UNIX_EPOCH = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

	// Facebook id -> save type -> id -> saved bytes.
	private static Dictionary<string, Dictionary<string, SortedDictionary<int, byte[]>>> s_save_states = new Dictionary<string, Dictionary<string, SortedDictionary<int, byte[]>>>();

	#endregion

	#region Events

	public static event Action<string> OnHeaderInfoLoadFailedEvent;
	public static event Action<string> OnSaveStateLoadFailedEvent;

	#endregion

	#region Properties

	// Save type -> ids of the loaded user's states.
	public static Dictionary<string, List<int>> header { get; private set; } = new Dictionary<string, List<int>>();

	#endregion

	#region Interface

	public static void load_save_state(string fb_user_id, string save_type, int id)
	{
		Dictionary<string, SortedDictionary<int, byte[]>> user_states;
		SortedDictionary<int, byte[]> states;
		byte[] data;
		if (fb_user_id != null && s_save_states.TryGetValue(fb_user_id, out user_states) && user_states.TryGetValue(save_type, out states) && states.TryGetValue(id, out data)) {
			// The load decrypts in place: the held state stays as posted.
			SaveSystem.load_game_state_from_data((byte[])data.Clone());
		}
		else if (OnSaveStateLoadFailedEvent != null) {
			OnSaveStateLoadFailedEvent(string.Format("No {0} save state {1} for this user.", save_type, id));
		}
	}

	#endregion

	#region BoACloudSaveManager

	// Keeps a state for the user and returns its id.
	internal static int post_save_state(string fb_user_id, string save_type, byte[] data)
	{
		Dictionary<string, SortedDictionary<int, byte[]>> user_states;
		if (!s_save_states.TryGetValue(fb_user_id, out user_states)) {
			user_states = new Dictionary<string, SortedDictionary<int, byte[]>>();
			s_save_states[fb_user_id] = user_states;
		}

		SortedDictionary<int, byte[]> states;
		if (!user_states.TryGetValue(save_type, out states)) {
			states = new SortedDictionary<int, byte[]>();
			user_states[save_type] = states;
		}

		// A post within the same second as the last one keeps its own id.
		int id = Math.Max((int)(DateTime.UtcNow - UNIX_EPOCH).TotalSeconds, states.Count > 0 ? states.Keys.Last() + 1 : 0);
		states[id] = data;
		return id;
	}

	// Makes the user's saves the header.
	internal static void load_header(string fb_user_id)
	{
		Dictionary<string, List<int>> loaded_header = new Dictionary<string, List<int>>();

		Dictionary<string, SortedDictionary<int, byte[]>> user_states;
		if (s_save_states.TryGetValue(fb_user_id, out user_states)) {
			foreach (KeyValuePair<string, SortedDictionary<int, byte[]>> states in user_states) {
				loaded_header[states.Key] = new List<int>(states.Value.Keys);
			}
		}

		header = loaded_header;
	}

	#endregion
}
