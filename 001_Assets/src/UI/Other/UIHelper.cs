using UnityEngine;

using System.Collections;

public static class UIHelper
{
	#region Constants
	const string ROTATION_COROUTINE_NAME = "ui_helper_rotation_coroutine";
	#endregion

	#region Tweens
	// Plays the tweens forward or in reverse; returns the one that finishes last.
	public static UITweener play_tweens(UITweener[] tweens, bool forward = true, bool play_children = false)
	{
		UITweener final_tween = null;

		if(tweens == null)
			return final_tween;

		foreach(UITweener tween in tweens)
		{
			UITweener played = play(tween, forward, play_children);

			if(played != null && (final_tween == null || get_tween_duration(played) > get_tween_duration(final_tween)))
				final_tween = played;
		}

		return final_tween;
	}

	// Plays the tween forward or in reverse, and with it the tweens of the objects below its own.
	public static void play_tween(UITweener tween, bool forward, bool play_children)
	{
		play(tween, forward, play_children);
	}

	public static void reset_tweens(UITweener[] tweens)
	{
		if(tweens == null)
			return;

		foreach(UITweener tween in tweens)
		{
			if(tween != null)
				tween.ResetToBeginning();
		}
	}

	// How long the tweens take to finish once played: the latest end among them.
	public static float get_tween_duration(UITweener[] tweens)
	{
		float duration = 0.0f;

		if(tweens == null)
			return duration;

		foreach(UITweener tween in tweens)
		{
			if(tween != null)
				duration = Mathf.Max(duration, get_tween_duration(tween));
		}

		return duration;
	}
	#endregion

	#region Particles
	// Plays the particle systems; returns how long until the last of their particles is gone.
	public static float play_particles(ParticleSystem[] particle_systems)
	{
		float duration = 0.0f;

		if(particle_systems == null)
			return duration;

		foreach(ParticleSystem particle_system in particle_systems)
		{
			if(particle_system == null)
				continue;

			particle_system.Play();
			duration = Mathf.Max(duration, particle_system.startDelay + particle_system.duration + particle_system.startLifetime);
		}

		return duration;
	}

	public static void stop_particles(ParticleSystem[] particle_systems, bool clear = false)
	{
		if(particle_systems == null)
			return;

		foreach(ParticleSystem particle_system in particle_systems)
		{
			if(particle_system == null)
				continue;

			particle_system.Stop();

			if(clear)
				particle_system.Clear();
		}
	}
	#endregion

	#region Widgets
	// Replaces whatever is attached to the anchor with an instance of the widget.
	public static void attach_widget(ResourceID widget_id, Transform anchor)
	{
		if(anchor == null)
			return;

		anchor.destroy_children();

		if(widget_id == null || !widget_id.IsValid)
			return;

		GameObject widget = MonoBehaviourSingleton<ResourceManager>.Instance.create(widget_id, anchor);

		if(widget != null)
			NGUITools.SetLayer(widget, anchor.gameObject.layer);
	}

	public static void attach_widget(PowerUpBase power_up, Transform anchor)
	{
		attach_widget(power_up != null ? power_up.WidgetID : null, anchor);
	}

	public static void set_text(UILabel label, string text)
	{
		if(label != null)
			label.text = text;
	}

	public static void set_text(UILabel[] labels, string text)
	{
		if(labels == null)
			return;

		foreach(UILabel label in labels)
			set_text(label, text);
	}

	// The center of the sprite's rectangle, in the sprite's local space.
	public static Vector3 local_center(UISprite sprite)
	{
		Vector2 offset = get_pivot_offset(sprite.pivot);
		return new Vector3((0.5f - offset.x) * sprite.width, (0.5f - offset.y) * sprite.height, 0.0f);
	}
	#endregion

	#region Animation
	// Turns the target from one local rotation to another over the duration, the short way round.
	public static void begin_rotation(Transform target, float duration, Vector3 from, Vector3 to)
	{
		CoroutineManager.Instance.start_coroutine(target, ROTATION_COROUTINE_NAME, rotation_coroutine(target, duration, from, to));
	}

	// Counts the label's number up (or down) from start to end, moving frame_delta of the way each frame.
	public static IEnumerator incrememnt_text_coroutine(UILabel label, float start, float end, float frame_delta)
	{
		float progress = 0.0f;

		do
		{
			progress = frame_delta > 0.0f ? Mathf.Min(1.0f, progress + frame_delta) : 1.0f;
			label.text = Mathf.RoundToInt(Mathf.Lerp(start, end, progress)).ToString("N0");
			yield return null;
		}
		while(progress < 1.0f);
	}
	#endregion

	#region Internals
	static UITweener play(UITweener tween, bool forward, bool play_children)
	{
		if(tween == null)
			return null;

		play(tween, forward);

		if(!play_children)
			return tween;

		UITweener final_tween = tween;

		foreach(UITweener child in tween.GetComponentsInChildren<UITweener>(true))
		{
			// The other tweens on the tween's own object are not its children.
			if(child.gameObject == tween.gameObject)
				continue;

			play(child, forward);

			if(get_tween_duration(child) > get_tween_duration(final_tween))
				final_tween = child;
		}

		return final_tween;
	}

	static void play(UITweener tween, bool forward)
	{
		if(forward)
			tween.PlayForward();
		else
			tween.PlayReverse();
	}

	static float get_tween_duration(UITweener tween)
	{
		return tween.delay + tween.duration;
	}

	// Where the pivot sits in the widget's rectangle: (0,0) bottom left, (1,1) top right.
	static Vector2 get_pivot_offset(UIWidget.Pivot pivot)
	{
		switch(pivot)
		{
			case UIWidget.Pivot.TopLeft:		return new Vector2(0.0f, 1.0f);
			case UIWidget.Pivot.Top:			return new Vector2(0.5f, 1.0f);
			case UIWidget.Pivot.TopRight:		return new Vector2(1.0f, 1.0f);
			case UIWidget.Pivot.Left:			return new Vector2(0.0f, 0.5f);
			case UIWidget.Pivot.Right:			return new Vector2(1.0f, 0.5f);
			case UIWidget.Pivot.BottomLeft:		return new Vector2(0.0f, 0.0f);
			case UIWidget.Pivot.Bottom:			return new Vector2(0.5f, 0.0f);
			case UIWidget.Pivot.BottomRight:	return new Vector2(1.0f, 0.0f);
			default:							return new Vector2(0.5f, 0.5f);
		}
	}

	static IEnumerator rotation_coroutine(Transform target, float duration, Vector3 from, Vector3 to)
	{
		float time = 0.0f;

		while(time < duration && target != null)
		{
			target.localRotation = Quaternion.Euler(lerp_angles(from, to, time / duration));
			yield return null;
			time += Time.deltaTime;
		}

		if(target != null)
			target.localRotation = Quaternion.Euler(to);
	}

	static Vector3 lerp_angles(Vector3 from, Vector3 to, float t)
	{
		return new Vector3(lerp_angle(from.x, to.x, t), lerp_angle(from.y, to.y, t), lerp_angle(from.z, to.z, t));
	}

	static float lerp_angle(float from, float to, float t)
	{
		float delta = (to - from) % 360.0f;

		if(delta > 180.0f)
			delta -= 360.0f;
		else if(delta < -180.0f)
			delta += 360.0f;

		return from + delta * Mathf.Clamp01(t);
	}
	#endregion
}
