/* The application's version, as the store build is numbered. */
public class AppInfo : Singleton<AppInfo> {
	const float VERSION = 1.0f;
	const int REVISION = 0;

	#region Properties

	public float Version {
		get { return VERSION; }
	}

	public int Revision {
		get { return REVISION; }
	}

	#endregion
}
