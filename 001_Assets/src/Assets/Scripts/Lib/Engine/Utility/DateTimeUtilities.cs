using System;

public static class DateTimeUtilities {
	/* The start of unix time: unix timestamps are seconds since this date. */
	public static readonly DateTime UNIX_EPOCH = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
}
