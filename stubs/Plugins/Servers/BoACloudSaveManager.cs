// Stand-in for BoA's cloud-save wrapper over GCCloudSaveManager. post() keeps the game's current save file
// ("BoASave", as SaveStateExporter wrote it) in the in-memory cloud under the signed-in Facebook user. When a
// user signs in, their cloud header is loaded on the next frame and on_load_complete_event is raised; the cloud
// here only ever holds states posted during this run, which are never newer than the local save, so the
// local save stays in use (has_index_changed is false).
using System;

public static class BoACloudSaveManager
{
	#region Member Variables

	private const string SAVE_FILE_NAME = "BoASave";

	#endregion

	#region Events

	public static event Action<bool> on_load_complete_event;

	#endregion

	#region Properties

	public static string LastPostedFacebookId { get; private set; }

	#endregion

	#region Interface

	public static void setup()
	{
		GCFacebookManager.on_login_complete_event -= on_login_complete_listener;
		GCFacebookManager.on_login_complete_event += on_login_complete_listener;
	}

	public static void post()
	{
		if (!FB.IsLoggedIn || GCFacebookManager.Instance.CurrentUser == null) {
			return;
		}

		byte[] data = SaveStateExporter.load_bytes_from_file(SAVE_FILE_NAME);
		if (data == null) {
			return;
		}

		string user_id = GCFacebookManager.Instance.CurrentUser.Id;
		GCCloudSaveManager.post_save_state(user_id, SAVE_FILE_NAME, data);
		LastPostedFacebookId = user_id;
	}

	#endregion

	#region Listeners

	private static void on_login_complete_listener()
	{
		string user_id = GCFacebookManager.Instance.CurrentUser.Id;

		PluginCallbackQueue.post(() => {
			GCCloudSaveManager.load_header(user_id);

			if (on_load_complete_event != null) {
				on_load_complete_event(false);
			}
		});
	}

	#endregion
}
