/*
 * Takes the operating system description, keeps its trailing version token, and splits it on dots
 * so callers can read numeric parts or compare against a dotted version; each call re-reads and
 * re-parses it.
 */
using System;
using UnityEngine;

public static class SystemInfoHelper {
	public static string get_os_version_number() {
		string SysInfo = SystemInfo.operatingSystem;
		if( Platforms.platform == Platform.Android ) {
			SysInfo = SysInfo.Replace("Android OS ", string.Empty);
			// Keeps only the text before the first space.
			SysInfo = SysInfo.Substring(0, SysInfo.IndexOf(' '));
		}
		string ver = string.Empty;
		char[] inv = new char[SysInfo.Length];
		// Collects characters backwards until the last space, then reverses them, so "Mac OS X
		// 10.15.7" yields "10.15.7".
		for( int i = SysInfo.Length - 1; i >= 0; --i ) {
			if( SysInfo[i] == ' ' ) {
				break;
			}
			ver += SysInfo[i];
		}
		inv = ver.ToCharArray();
		Array.Reverse(inv);
		return new string(inv);
	}

	public static int get_os_version_subset(int set) {
		string ver = get_os_version_number();
		string[] sets = ver.Split('.');
		if( set >= sets.Length || set < 0 ) {
			return -1;
		}
		int result = 0;
		// A part that is not numeric comes back as 0.
		int.TryParse(sets[set], out result);
		return result;
	}

	public static int get_number_of_os_version_sets() {
		string ver = get_os_version_number();
		string[] sets = ver.Split('.');
		return sets.Length;
	}

	public static bool is_os_version_greater_or_equal_to_this_version(string ver) {
		if( string.IsNullOrEmpty(ver) ) {
			return false;
		}

		string[] parts = ver.Split('.');
		int[] osparts = new int[parts.Length];
		for( int i = 0; i < parts.Length; ++i ) {
			// Positions past the OS version's own parts come back as -1, so they compare lower.
			osparts[i] = get_os_version_subset(i);
		}

		// The first differing part decides: OS 10.15 against "10.14.2" returns true at 15 > 14.
		for( int i = 0; i < parts.Length; ++i ) {
			int version_part = 0;
			int.TryParse(parts[i], out version_part);
			if( osparts[i] < version_part ) {
				return false;
			} else if( osparts[i] > version_part ) {
				return true;
			}
		}
		return true;
	}
}
