/*
 * Exercises the key-value save store across simulated restarts. Values are set in memory, and
 * save_game_state writes them to the file. Scene.restart then drops everything unsaved and marks
 * the state unloaded, so the next get reloads it from the file. The tests cover each value type,
 * defaults for missing keys, deletion by prefix and by single key, the load events around that
 * lazy first read, and delete_all leaving nothing to load.
 */
using System;
using System.Collections.Generic;
using Xunit;

// SaveSystem: the game's progress, kept in "BoASave", written by save_game_state and loaded before the first read of a run.
public class SaveSystemTests
{
	const string SAVE_FILE = "BoASave";

	/// <summary>
	/// A new empty folder for each test, so no test can load a save written by another.
	/// </summary>
	public SaveSystemTests()
	{
		Scene.reset();
	}

	[Fact]
	public void progress_set_and_saved_is_read_back_after_a_restart()
	{
		SaveSystem.set_int("Main::Session", 7);
		SaveSystem.set_float("Main::PlayTimeSeconds", 123.5f);
		SaveSystem.set_bool("Main::Vibration", false);
		SaveSystem.set_string("Social::UnlockFriend0", "10150001");
		SaveSystem.save_game_state(SAVE_FILE);

		// Changes made after the save are lost with the run.
		SaveSystem.set_int("Main::Session", 99);
		SaveSystem.set_int("Unsaved::Key", 1);
		Scene.restart();

		Assert.Equal(7, SaveSystem.get_int("Main::Session", 0));
		Assert.Equal(123.5f, SaveSystem.get_float("Main::PlayTimeSeconds", 0.0f));
		Assert.False(SaveSystem.get_bool("Main::Vibration", true));
		Assert.Equal("10150001", SaveSystem.get_string("Social::UnlockFriend0"));
		// This key was set only after the save, so after the restart it must not exist at all, not
		// merely hold a default.
		Assert.False(SaveSystem.has_key("Unsaved::Key"));
	}

	[Fact]
	public void enums_and_dates_survive_a_save()
	{
		// The added ticks reach below a millisecond, so equal Ticks after the reload shows the
		// date is kept to the tick and not rounded to seconds.
		DateTime utc_date = new DateTime(2015, 3, 14, 15, 9, 26, DateTimeKind.Utc).AddTicks(5358979);
		DateTime local_date = new DateTime(2015, 6, 1, 8, 30, 0, DateTimeKind.Local);
		SaveSystem.set_enum("Level1::ScoreTier", ScoreTier.Three);
		SaveSystem.set_enum("PlayerResourceChangeData::Type", PlayerResourceType.PowerUpFireball);
		SaveSystem.set_date("PlayerResourceManager::DateLifeAwarded", utc_date);
		SaveSystem.set_date("Main::LogOffTime", local_date);
		SaveSystem.save_game_state(SAVE_FILE);
		Scene.restart();

		Assert.Equal(ScoreTier.Three, SaveSystem.get_enum("Level1::ScoreTier", ScoreTier.Zero));
		Assert.Equal(PlayerResourceType.PowerUpFireball, SaveSystem.get_enum("PlayerResourceChangeData::Type", PlayerResourceType.Invalid));
		DateTime utc_loaded = SaveSystem.get_date("PlayerResourceManager::DateLifeAwarded");
		Assert.Equal(utc_date.Ticks, utc_loaded.Ticks);
		// The kind is checked as well: a UTC date and a local date must each come back with their
		// own kind, not just the same ticks.
		Assert.Equal(DateTimeKind.Utc, utc_loaded.Kind);
		DateTime local_loaded = SaveSystem.get_date("Main::LogOffTime");
		Assert.Equal(local_date.Ticks, local_loaded.Ticks);
		Assert.Equal(DateTimeKind.Local, local_loaded.Kind);
	}

	[Fact]
	public void missing_values_read_as_their_defaults()
	{
		Assert.Equal(3, SaveSystem.get_int("LevelLock::FriendsNeeded", 3));
		Assert.Equal(1f, SaveSystem.get_float("DDA::PlayerRating", 1f));
		Assert.True(SaveSystem.get_bool("Main::Notifications", true));
		Assert.Equal(ScoreTier.Zero, SaveSystem.get_enum("Level9::ScoreTier", ScoreTier.Zero));
		// A missing date with no default reads as default(DateTime); when a default is given, as
		// in the next check, that default comes back instead.
		Assert.Equal(new DateTime(), SaveSystem.get_date("PopupDailyGift::DateGiftReady"));
		DateTime fallback = new DateTime(2020, 1, 1, 0, 0, 0, DateTimeKind.Utc);
		Assert.Equal(fallback, SaveSystem.get_date("Main::LogOffTime", fallback));
	}

	[Fact]
	public void delete_matching_keys_removes_only_its_prefix()
	{
		SaveSystem.set_int("Social::InviteCount", 3);
		SaveSystem.set_bool("Social::LoginReward", true);
		SaveSystem.set_date("Social::InviteDate", DateTime.UtcNow);
		SaveSystem.set_float("Social::Score", 2f);
		SaveSystem.set_int("Main::Social::Count", 4);
		SaveSystem.set_string("SocialBadge", "kept");

		// Matching is by prefix at the start of the key. Keys of every value type that start with
		// it go. A key holding the text further in ("Main::Social::Count") stays, and so does one
		// with the prefix but without its separator ("SocialBadge").
		SaveSystem.delete_matching_keys("Social::");

		Assert.False(SaveSystem.has_key("Social::InviteCount"));
		Assert.False(SaveSystem.has_key("Social::LoginReward", SaveKeyType.Other));
		Assert.False(SaveSystem.has_key("Social::InviteDate"));
		Assert.False(SaveSystem.has_key("Social::Score"));
		Assert.Equal(4, SaveSystem.get_int("Main::Social::Count", 0));
		Assert.Equal("kept", SaveSystem.get_string("SocialBadge"));
	}

	[Fact]
	public void delete_key_removes_the_value_whatever_its_type()
	{
		SaveSystem.set_date("LevelLock::DateUnlocked", DateTime.UtcNow);
		SaveSystem.set_int("LevelLock::FriendsNeeded", 2);
		SaveSystem.set_float("DDA::Grade", 0.5f);

		// The same SaveKeyType.Other removes both a date and an int. Reading the int back
		// afterwards returns the caller's default of 3, while the float under another key is
		// untouched.
		SaveSystem.delete_key("LevelLock::DateUnlocked", SaveKeyType.Other);
		SaveSystem.delete_key("LevelLock::FriendsNeeded", SaveKeyType.Other);

		Assert.False(SaveSystem.has_key("LevelLock::DateUnlocked", SaveKeyType.Other));
		Assert.Equal(3, SaveSystem.get_int("LevelLock::FriendsNeeded", 3));
		Assert.True(SaveSystem.has_key("DDA::Grade"));
	}

	[Fact]
	public void the_first_read_of_a_run_loads_the_state_between_the_load_events()
	{
		SaveSystem.set_int("Main::Session", 4);
		SaveSystem.save_game_state(SAVE_FILE);
		Scene.restart();

		List<string> calls = new List<string>();
		Action started = () => calls.Add("started");
		// The handler reads the value itself, so the list records what a get sees at the moment
		// loading finishes: the loaded 4, not a default.
		Action<bool> finished = success => calls.Add("finished " + success + " " + SaveSystem.get_int("Main::Session", 0));
		SaveSystem.on_load_game_state_started_event += started;
		SaveSystem.on_load_game_state_finished_event += finished;
		try
		{
			// Two reads, to show that only the first one of a run triggers a load; a second load
			// would add a second pair of entries to the list.
			Assert.Equal(4, SaveSystem.get_int("Main::Session", 0));
			Assert.Equal(4, SaveSystem.get_int("Main::Session", 0));
		}
		finally
		{
			SaveSystem.on_load_game_state_started_event -= started;
			SaveSystem.on_load_game_state_finished_event -= finished;
		}

		Assert.Equal(new[] { "started", "finished True 4" }, calls);
	}

	[Fact]
	public void delete_all_wipes_the_saved_progress_for_the_next_run()
	{
		SaveSystem.set_int("Main::Session", 12);
		SaveSystem.save_game_state(SAVE_FILE);

		// delete_all clears the in-memory values at once, which is checked here before the
		// restart.
		SaveSystem.delete_all(SAVE_FILE);
		Assert.False(SaveSystem.has_key("Main::Session"));

		Scene.restart();
		// Nullable, so if the event is never raised the value stays null and Assert.False fails,
		// instead of passing as a plain false would.
		bool? loaded = null;
		Action<bool> finished = success => loaded = success;
		SaveSystem.on_load_game_state_finished_event += finished;
		try
		{
			// has_key is the first read after the restart, so it triggers the load, and the load
			// reports failure because nothing is left to load.
			Assert.False(SaveSystem.has_key("Main::Session"));
		}
		finally
		{
			SaveSystem.on_load_game_state_finished_event -= finished;
		}
		Assert.False(loaded);
	}
}
