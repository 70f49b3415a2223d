/*
 * Checks the library helpers in two groups. LibraryTests needs no player loop: it sorts a list and
 * an array of a small ISortable and round-trips JSON through the decode and to_json helpers.
 * LibraryPlayerLoopTests resets the scene in its constructor and the player loop in Dispose, which
 * xUnit calls after each test. It drives SessionManager, CoroutineManager and DebugManager by
 * stepping frames, and restores static event subscriptions and the log level in finally blocks so
 * a failing assertion leaves no listener behind.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// The studio library's helpers: sorting, JSON, sessions, named coroutines and the log.
public class LibraryTests
{
	class Sortable : ISortable
	{
		public Sortable(int id, int weight, string name)
		{
			Id = id;
			SortWeight = weight;
			DisplayName = name;
			ObjectName = "Object" + name;
		}

		public int Id { get; private set; }
		public string DisplayName { get; private set; }
		public string ObjectName { get; private set; }
		public int SortWeight { get; private set; }
	}

	static List<Sortable> items_with_ties()
	{
		List<Sortable> items = new List<Sortable>();
		for (int i = 0; i < 64; i++)
		{
			// There are 64 items with weight (i * 7) % 5, so i = 0 to 4 give 0, 2, 4, 1, 3.
			// Weights 0, 1, 2 and 4 appear thirteen times and weight 3 twelve. Names run N63 down
			// to N00, opposite to Id.
			items.Add(new Sortable(i, (i * 7) % 5, "N" + (63 - i).ToString("00")));
		}
		return items;
	}

	[Fact]
	public void sorting_by_weight_orders_levels_ascending()
	{
		List<Sortable> levels = items_with_ties();
		SortingHelper.sort(levels, SortType.Weight);

		// Only the sequence of weights is compared, so tie order is left to the stable-sort test.
		Assert.Equal(levels.Select(x => x.SortWeight).OrderBy(x => x), levels.Select(x => x.SortWeight));
	}

	[Fact]
	public void a_stable_sort_keeps_equal_weights_in_their_order()
	{
		List<Sortable> list = items_with_ties();
		Sortable[] array = items_with_ties().ToArray();

		SortingHelper.sort(list, SortType.Weight, true);
		SortingHelper.sort(array, SortType.Weight, true);

		// LINQ OrderBy is stable, so the expected Ids go by ascending weight with ties kept in Id
		// order: 0, 5, 10 and so on up to 60 for weight 0. Both the list and the array overloads
		// must match it.
		IEnumerable<int> expected = items_with_ties().OrderBy(x => x.SortWeight).Select(x => x.Id);
		Assert.Equal(expected, list.Select(x => x.Id));
		Assert.Equal(expected, array.Select(x => x.Id));
	}

	[Fact]
	public void sorting_by_name_orders_by_that_name()
	{
		ISortable[] data = items_with_ties().ToArray();
		SortingHelper.sort(data, SortType.DisplayName);

		// The names are zero-padded to two digits, so ordinal order matches numeric order.
		Assert.Equal(data.Select(x => x.DisplayName).OrderBy(x => x, StringComparer.Ordinal), data.Select(x => x.DisplayName));
	}

	[Fact]
	public void facebook_json_decodes_to_hashtables_and_arraylists()
	{
		// The text mixes escaped quotes, an integer, a fraction, null and false, covering each
		// kind of value the decoder must map.
		string json = "{\"data\":[{\"id\":\"1001\",\"name\":\"Ann\"},{\"id\":\"1002\",\"name\":\"Bob \\\"B\\\"\"}],"
			+ "\"summary\":{\"total_count\":2,\"ratio\":0.5},\"paging\":null,\"more\":false}";

		Hashtable table = MiniJsonExtensions.hash_table_from_json(json);

		ArrayList data = (ArrayList)table["data"];
		Assert.Equal(2, data.Count);
		Assert.Equal("1001", ((Hashtable)data[0])["id"]);
		Assert.Equal("Bob \"B\"", ((Hashtable)data[1])["name"]);
		Hashtable summary = (Hashtable)table["summary"];
		Assert.Equal(2, Convert.ToInt32(summary["total_count"]));
		Assert.Equal(0.5, Convert.ToDouble(summary["ratio"]));
		Assert.True(table.ContainsKey("paging"));
		Assert.Null(table["paging"]);
		Assert.Equal(false, table["more"]);
	}

	[Fact]
	public void text_that_is_not_json_decodes_to_null()
	{
		Assert.Null(JSONUtility.decode_json("Cancelled by user"));
		// A top-level array is valid JSON but not an object, so hash_table_from_json gives null
		// here too.
		Assert.Null(MiniJsonExtensions.hash_table_from_json("[1,2]"));
	}

	[Fact]
	public void app_request_data_encodes_to_json_and_back()
	{
		Dictionary<string, object> data = new Dictionary<string, object>();
		data.Add("AppRequestType", "Gift \"life\"");
		data.Add("FriendIds", new List<string> { "1001", "1002" });
		data.Add("Count", 3);
		data.Add("Accepted", true);
		data.Add("Nothing", null);

		Hashtable decoded = (Hashtable)JSONUtility.decode_json(data.to_json());

		Assert.Equal("Gift \"life\"", decoded["AppRequestType"]);
		// The list comes back as an ArrayList of strings, and null stays null.
		Assert.Equal(new object[] { "1001", "1002" }, ((ArrayList)decoded["FriendIds"]).ToArray());
		Assert.Equal(3, Convert.ToInt32(decoded["Count"]));
		Assert.Equal(true, decoded["Accepted"]);
		Assert.Null(decoded["Nothing"]);

		// An apostrophe, an ampersand and angle brackets must survive to_json and decoding
		// unchanged.
		Dictionary<string, string> metric = new Dictionary<string, string> { { "UserId", "1001" }, { "Name", "O'Neil & <Co>" } };
		Hashtable metric_decoded = MiniJsonExtensions.hash_table_from_json(metric.to_json());
		Assert.Equal("1001", metric_decoded["UserId"]);
		Assert.Equal("O'Neil & <Co>", metric_decoded["Name"]);
	}
}

// Tests that run the player loop.
public class LibraryPlayerLoopTests : IDisposable
{
	public LibraryPlayerLoopTests()
	{
		Scene.reset();
	}

	public void Dispose()
	{
		PlayerLoop.Reset();
	}

	static void send_pause(bool is_paused)
	{
		PlayerLoop.SendToAll("OnApplicationPause", is_paused);
	}

	// Keeps the app away for the time without running the game (time stands still, real time goes on).
	static void stay_away(float seconds)
	{
		// Frame time and time scale are restored in finally, so later steps run at normal speed
		// even if the step throws.
		float frame_time = PlayerLoop.FrameTime;
		float time_scale = Time.timeScale;
		try
		{
			PlayerLoop.FrameTime = seconds;
			Time.timeScale = 0f;
			PlayerLoop.Step();
		}
		finally
		{
			PlayerLoop.FrameTime = frame_time;
			Time.timeScale = time_scale;
		}
	}

	[Fact]
	public void a_return_after_a_long_time_away_is_a_new_session()
	{
		new GameObject("SessionManager").AddComponent<SessionManager>();
		PlayerLoop.Step();

		List<string> calls = new List<string>();
		Action<bool> paused = is_new => calls.Add("pause");
		Action<bool> resumed = is_new => calls.Add("resume " + is_new);
		SessionManager.OnApplicationPauseEvent += paused;
		SessionManager.OnApplicationResumeEvent += resumed;
		try
		{
			send_pause(false);			// The player's message at start: not a return.
			Assert.Empty(calls);

			send_pause(true);
			// Sixty seconds away must resume as the same session, and NEW_SESSION_SECONDS + 1 as a
			// new one. Only the resume handler records the flag.
			stay_away(60f);
			send_pause(false);

			send_pause(true);
			stay_away(SessionManager.NEW_SESSION_SECONDS + 1f);
			send_pause(false);
		}
		finally
		{
			SessionManager.OnApplicationPauseEvent -= paused;
			SessionManager.OnApplicationResumeEvent -= resumed;
		}

		Assert.Equal(new[] { "pause", "resume False", "pause", "resume True" }, calls);
	}

	[Fact]
	public void quitting_the_app_raises_the_quit_event()
	{
		new GameObject("SessionManager").AddComponent<SessionManager>();
		PlayerLoop.Step();

		int quits = 0;
		Action quit = () => quits++;
		SessionManager.OnApplicationQuitEvent += quit;
		try
		{
			Application.Quit();
			PlayerLoop.Step();
		}
		finally
		{
			SessionManager.OnApplicationQuitEvent -= quit;
		}

		Assert.Equal(1, quits);
	}

	static IEnumerator count_frames(Action tick)
	{
		while (true)
		{
			tick();
			// The counter ticks before each yield, so it counts the first run and every later
			// frame. The loop never ends by itself.
			yield return null;
		}
	}

	[Fact]
	public void a_named_coroutine_stops_by_its_owner_and_name()
	{
		object facebook = new object();
		object other = new object();
		int poll_logout = 0;
		int poll_requests = 0;
		int other_poll = 0;
		// The same name under two owners makes separate runs. Stopping the first owner's
		// poll_logout leaves the other two ticking once per frame.
		CoroutineManager.Instance.start_coroutine(facebook, "poll_logout", count_frames(() => poll_logout++));
		CoroutineManager.Instance.start_coroutine(facebook, "poll_requests", count_frames(() => poll_requests++));
		CoroutineManager.Instance.start_coroutine(other, "poll_logout", count_frames(() => other_poll++));
		PlayerLoop.Run(3);

		CoroutineManager.Instance.stop_coroutine(facebook, "poll_logout");
		int stopped_at = poll_logout;
		int requests_at = poll_requests;
		int other_at = other_poll;
		PlayerLoop.Run(3);

		Assert.Equal(stopped_at, poll_logout);
		Assert.Equal(requests_at + 3, poll_requests);
		Assert.Equal(other_at + 3, other_poll);
	}

	[Fact]
	public void starting_a_coroutine_again_under_its_name_replaces_the_old_run()
	{
		object owner = new object();
		int first = 0;
		int second = 0;
		CoroutineManager.Instance.start_coroutine(owner, "poll", count_frames(() => first++));
		PlayerLoop.Run(2);

		CoroutineManager.Instance.start_coroutine(owner, "poll", count_frames(() => second++));
		int first_at = first;
		PlayerLoop.Run(3);

		Assert.Equal(first_at, first);
		// The expected 4 is one tick as the new run starts plus one in each of the three frames,
		// while first stays where it was.
		Assert.Equal(4, second);
	}

	[Fact]
	public void the_log_reaches_OnLogEvent_from_the_log_level_up()
	{
		LogLevel previous = DebugManager.LogLevel;
		List<string> events = new List<string>();
		Action<LogLevel, string> listener = (level, message) =>
		{
			// Only messages containing lib-test are kept, so other log traffic cannot change the
			// count.
			if (message.Contains("lib-test"))
			{
				events.Add(level + ":" + message);
			}
		};
		DebugManager.OnLogEvent += listener;
		try
		{
			// At Error, Log and LogWarning are filtered out while the error and the exception
			// pass, the exception arriving with an EXCEPTION: prefix. At Verbose the plain log
			// passes as well, giving three events.
			DebugManager.LogLevel = LogLevel.Error;
			Debug.Log("lib-test log");
			Debug.LogWarning("lib-test warning");
			Debug.LogError("lib-test error");
			Debug.LogException(new InvalidOperationException("lib-test exception"));

			DebugManager.LogLevel = LogLevel.Verbose;
			Debug.Log("lib-test verbose");
		}
		finally
		{
			DebugManager.OnLogEvent -= listener;
			DebugManager.LogLevel = previous;
		}

		Assert.Equal(3, events.Count);
		Assert.Equal("Error:lib-test error", events[0]);
		Assert.StartsWith("EXCEPTION:", events[1]);
		Assert.Contains("lib-test exception", events[1]);
		Assert.Equal("Verbose:lib-test verbose", events[2]);
	}
}
