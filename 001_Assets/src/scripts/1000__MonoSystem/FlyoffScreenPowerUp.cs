/*
 * Power-up screen flyoff that pauses the world and fades the upper background while shown. When it
 * finishes it undoes both, then shows the power-up's name as rising text, grants one unit of its
 * resource and activates it.
 */
using UnityEngine;

public class FlyoffScreenPowerUp : FlyoffBase
{
	public PowerUpBase PowerUp
	{
		get;
		set;
	}

	protected override void on_show()
	{
		base.on_show();
		
		MonoBehaviourSingleton<LevelManager>.Instance.toggle_faded_background_upper(true);
		
		Main.pause_world(this);
	}
	
	protected override bool on_finished()
	{
		Main.unpause_world(this);

		MonoBehaviourSingleton<LevelManager>.Instance.toggle_faded_background_upper(false);

		if (PowerUp != null)
		{
			Choreography.Options options = new Choreography.Options();
			options.Text = StringDefinitions.DISPLAY_NAMES_PLAYER_RESOURCE[PowerUp.PlayerResourceType];
			options.ChoreographyOrigin = MonoBehaviourSingleton<Paddle>.Instance.LaunchTransformCenter;
			MonoBehaviourSingleton<FlyoffManager>.Instance.show_flyoff<FlyoffTextUp>(options);

			MonoBehaviourSingleton<PlayerResourceManager>.Instance.add_amount(PowerUp.PlayerResourceType, 1, PlayerResourceSource.AdVideo);

			PowerUp.activate();
			// Cleared so a reused instance grants nothing unless PowerUp is assigned again.
			PowerUp = null;
		}

		return base.on_finished();
	}
}
