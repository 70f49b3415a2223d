/*
 * Reports whether a message contains any one of a fixed set of case-sensitive substrings,
 * returning true at the first match.
 */
using UnityEngine;

public static class ExceptionWhitelist{
	/// <summary>
	/// The message must not be null, since Contains is called on it directly.
	/// </summary>
	public static bool is_whitelisted(string message) {
		if (message.Contains("Please start the SDK before")) {
			return true;
		}

		if (message.Contains("TrackGooglePlayPurchase")) {
			return true;
		}

		if (message.Contains("Leanplum Error: java.io.FileNotFoundException")) {
			return true;
		}

		if (message.Contains("Leanplum Error: java.net.UnknownHostException")) {
			return true;
		}

		if (message.Contains("Leanplum Error: No current session found")) {
			return true;
		}

		if (message.Contains("failed to connect to www.leanplum.com")) {
			return true;
		}

		if (message.Contains("WWW:get_texture()")) {
			return true;
		}

		if (message.Contains("ABTestManager.initialize must be called separately, before Metrics is initialized")) {
			return true;
		}

		if (message.Contains("LevelCelebration: Duration Exceeded")) {
			return true;
		}

		if (message.Contains("Candidate should have been culled")) {
			return true;
		}

		if (message.Contains("Removing invalid table entry.")) {
			return true;
		}

		// Both words must appear, anywhere in the message and in either order.
		if (message.Contains("Orphan") && message.Contains("pool")) {
			return true;
		}

		if (message.Contains("Value is greater than Char.MaxValue or less than Char.MinValue")) {
			return true;
		}

		if(message.Contains("<RI.Hid>"))
		{
			return true;
		}

		// Reached only when none of the substrings above match.
		return false;
	}
}
