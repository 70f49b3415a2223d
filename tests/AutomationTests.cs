using System.IO;
using UnityEngine;
using Xunit;

// Job 41: the debug build's gameplay automation plays by itself from the login screen: it answers the screens and popups,
// moves the paddle, launches the balls and picks the next level on the map; stopped from the debug menu, it writes its
// statistics (time, gems, lives and where they came from) to Automation.csv.
public class AutomationTests : LoggedTest
{
	static PopupManager popups { get { return MonoBehaviourSingleton<PopupManager>.Instance; } }

	[Fact]
	public void automation_started_on_the_login_screen_plays_the_first_level_to_its_end_and_picks_the_next()
	{
		Scene.reset();
		Scene.boot();
		string csv = Path.Combine(Directory.GetCurrentDirectory(), "Automation.csv");
		File.Delete(csv);
		GameplayAutomation automation = MonoBehaviourSingleton<GameplayAutomation>.Instance;
		LevelManager levels = MonoBehaviourSingleton<LevelManager>.Instance;
		Transform paddle = MonoBehaviourSingleton<Paddle>.Instance.transform;
		int lives = MonoBehaviourSingleton<PlayerResourceManager>.Instance.get_amount(PlayerResourceType.Lives);
		Assert.True(MonoBehaviourSingleton<ScreenManager>.Instance.is_active<ScreenLogin>());

		automation.start();
		float paddle_start = paddle.position.x, paddle_travel = 0f;
		PlayerLoop.RunUntil(() =>
		{
			paddle_travel = Mathf.Max(paddle_travel, Mathf.Abs(paddle.position.x - paddle_start));
			return levels.CurrentLevel != null && levels.CurrentLevelDefinition.Index == 1;
		}, 30000);

		Assert.Equal(1, levels.CurrentProgressionIndex);
		Assert.Equal(1, levels.CurrentLevelDefinition.Index);
		Assert.True(paddle_travel > 1f);
		Assert.True(Statistics.get_times_completed(levels.LevelDefinitions[0]) > 0);

		// The active "Automate" of the debug menu stops it.
		WidgetDebug widget = DebugToolTests.open_menu();
		DebugToolTests.pick(widget, "Automation...", "[92CD00]Automate");
		Assert.False(automation.Active);
		Assert.False(automation.gameObject.activeSelf);
		string[] rows = File.ReadAllLines(csv);
		File.Delete(csv);
		Assert.Equal(2, rows.Length);
		string[] header = rows[0].TrimEnd(',').Split(',');
		string[] row = rows[1].Split(',');
		Assert.Equal("Total Time", header[0]);
		Assert.True(int.Parse(row[0]) > 0);
		int column = System.Array.IndexOf(header, "Starting Gems");
		Assert.Equal("0", row[column]);
		column = System.Array.IndexOf(header, "Lives");
		Assert.Equal(lives.ToString(), row[column]);
		Assert.Contains(header, h => h.StartsWith("Lives: "));

		// Stopped, it answers no more popups.
		PopupQuitGame quit = popups.get<PopupQuitGame>();
		quit.show();
		PlayerLoop.Run(120);
		Assert.True(quit.IsShowing);
		Assert.Empty(m_errors);
	}
}
