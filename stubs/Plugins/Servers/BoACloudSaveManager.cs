// Stand-in for BoA's cloud-save wrapper over GCCloudSaveManager. post() keeps the game's save state ("BoASave"),
// serialized and encrypted, in the in-memory cloud under the signed-in Facebook user and reloads their header. When a
// user signs in, their cloud header is loaded on the next frame and on_load_complete_event is raised; the cloud
// here only ever holds states posted during this run, which are never newer than the local save, so the
// local save stays in use (has_index_changed is false).
using System;

public static class BoACloudSaveManager
{
	#region Member Variables

	private const string SAVE_FILE_NAME = "BoASave";
	private const string ENCRYPTION_KEY = "BoACloudSave";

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

		// Encrypted for the cloud only: the save file stays as the game writes it.
		SaveStateExporter.EncryptionKey = ENCRYPTION_KEY;
		SaveStateExporter.EncryptionEnabled = true;
		byte[] data = SaveSystem.build_serialized_bytes();
		SaveStateExporter.EncryptionEnabled = false;
		if (data == null) {
			return;
		}

		string user_id = GCFacebookManager.Instance.CurrentUser.Id;
		GCCloudSaveManager.post_save_state(user_id, SAVE_FILE_NAME, data);
		GCCloudSaveManager.load_header(user_id);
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
