// Stand-in for the studio's native device plug-in (DeviceUtilities): the advertiser id is generated once and kept under
// persistentDataPath; a listener is handed it as soon as it subscribes, as the plug-in raises it once the id is known.
// There is no separate internal storage here, so saves go to persistentDataPath.
using System;
using System.IO;
using UnityEngine;

public static class DeviceUtilities
{
	private const string ADVERTISER_ID_FILE = "advertiser_id";

	private static Action<string> s_on_advertiser_id_obtained;

	public static event Action<string> OnAdvertiserIDObtained
	{
		add
		{
			s_on_advertiser_id_obtained += value;
			value(AdvertiserID);
		}
		remove { s_on_advertiser_id_obtained -= value; }
	}

	public static bool IsAdvertiserIDObtained { get { return !string.IsNullOrEmpty(AdvertiserID); } }

	public static string AdvertiserID
	{
		get
		{
			string path = Path.Combine(Application.persistentDataPath, ADVERTISER_ID_FILE);
			if (!File.Exists(path))
			{
				File.WriteAllText(path, Guid.NewGuid().ToString());
			}
			return File.ReadAllText(path);
		}
	}

	public static string internal_storage_path { get { return ""; } }

	public static string vendor_id { get { return SystemInfo.deviceUniqueIdentifier; } }
}
