using UnityEngine;

/* Build-target questions: which platform the app runs on, and which store it was built for. */
public static class Platforms {
#if AMAZON
	const bool AMAZON_BUILD = true;		// Built for the Amazon store (the AMAZON define).
#else
	const bool AMAZON_BUILD = false;
#endif

	public static Platform platform {
		get {
			switch( Application.platform ) {
				case RuntimePlatform.Android:
					return Platform.Android;
				case RuntimePlatform.IPhonePlayer:
					return Platform.iOS;
			}
			return Platform.Invalid;
		}
	}

	public static bool IsiOS {
		get { return platform == Platform.iOS; }
	}

	public static bool IsAmazon {
		get { return AMAZON_BUILD && platform == Platform.Android; }
	}
}
