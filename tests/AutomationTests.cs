using System.IO;
using UnityEngine;
using Xunit;

// Job 41: the debug build's gameplay automation answers the popups of a level played to its end and, once stopped, writes
// its statistics (time, gems, lives and where they came from) to Automation.csv.
public class AutomationTests
{
	static PopupManager popups { get { return MonoBehaviourSingleton<PopupManager>.Instance; } }

	[Fact]
	public void automation_answers_the_popups_of_a_won_level_and_writes_its_statistics_when_stopped()
	{
		Scene.reset();
		Scene.boot();
		string csv = Path.Combine(Directory.GetCurrentDirectory(), "Automation.csv");
		File.Delete(csv);
		GameplayAutomation automation = MonoBehaviourSingleton<GameplayAutomation>.Instance;
		LevelManager levels = MonoBehaviourSingleton<LevelManager>.Instance;
		Host.start_level(0);
		int lives = MonoBehaviourSingleton<PlayerResourceManager>.Instance.get_amount(PlayerResourceType.Lives);

		automation.start();
		Assert.True(automation.Active);
		MonoBehaviourSingleton<BallManager>.Instance.debug_launch_ball(Vector2.up);
		LevelEndTests.destroy_all_bricks();
		// PopupLevelWon dismissed, Continue tapped on PopupLevelComplete: back on the map.
		PlayerLoop.RunUntil(() => levels.CurrentLevel == null, 6000);
		Assert.Null(levels.CurrentLevel);

		automation.stop();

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
	}
}
