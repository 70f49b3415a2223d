// Stand-in for NGUI: UITweener, the base of the tweens. While enabled, each Update moves the tween's factor over
// `duration` seconds (after `delay`), forward or in reverse, Once, Loop or PingPong, and hands it to OnUpdate.
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
	public enum Style
	{
		Once,
		Loop,
		PingPong,
	}

	/// <summary>Play once, loop, or go back and forth.</summary>
	public Style style = Style.Once;

	/// <summary>Seconds to wait before the tween starts moving.</summary>
	public float delay = 0f;

	/// <summary>Seconds one pass of the tween takes.</summary>
	public float duration = 1f;

	[System.NonSerialized] bool mStarted = false;
	[System.NonSerialized] float mStartTime = 0f;
	[System.NonSerialized] float mDuration = 0f;
	[System.NonSerialized] float mAmountPerDelta = 1000f;
	[System.NonSerialized] float mFactor = 0f;

	/// <summary>How much the factor moves per second; negative when playing in reverse.</summary>
	float amountPerDelta
	{
		get
		{
			if (mDuration != duration)
			{
				mDuration = duration;
				mAmountPerDelta = Mathf.Abs((duration > 0f) ? 1f / duration : 1000f) * Mathf.Sign(mAmountPerDelta);
			}
			return mAmountPerDelta;
		}
	}

	void Update()
	{
		float delta = Time.deltaTime;
		float time = Time.time;

		if (!mStarted)
		{
			mStarted = true;
			mStartTime = time + delay;
		}

		if (time < mStartTime) return;

		mFactor += amountPerDelta * delta;

		if (style == Style.Loop)
		{
			if (mFactor > 1f)
			{
				mFactor -= (float)System.Math.Floor(mFactor);
			}
			else if (mFactor < 0f)
			{
				mFactor -= (float)System.Math.Floor(mFactor);
			}
		}
		else if (style == Style.PingPong)
		{
			if (mFactor > 1f)
			{
				mFactor = 1f - (mFactor - (float)System.Math.Floor(mFactor));
				mAmountPerDelta = -mAmountPerDelta;
			}
			else if (mFactor < 0f)
			{
				mFactor = -mFactor;
				mFactor -= (float)System.Math.Floor(mFactor);
				mAmountPerDelta = -mAmountPerDelta;
			}
		}

		if ((style == Style.Once) && (duration == 0f || mFactor > 1f || mFactor < 0f))
		{
			mFactor = Mathf.Clamp01(mFactor);
			Sample(mFactor, true);
			enabled = false;
		}
		else
		{
			Sample(mFactor, false);
		}
	}

	/// <summary>Applies the tween at the factor (0 the start, 1 the end).</summary>
	public void Sample(float factor, bool isFinished)
	{
		OnUpdate(Mathf.Clamp01(factor), isFinished);
	}

	/// <summary>Plays the tween forward or in reverse from where it is, and enables it.</summary>
	public void Play(bool forward)
	{
		mAmountPerDelta = Mathf.Abs(amountPerDelta);
		if (!forward) mAmountPerDelta = -mAmountPerDelta;
		enabled = true;
		Update();
	}

	/// <summary>Plays the tween forward.</summary>
	public void PlayForward()
	{
		Play(true);
	}

	/// <summary>Plays the tween in reverse.</summary>
	public void PlayReverse()
	{
		Play(false);
	}

	/// <summary>Puts the tween back at its beginning (the end when it plays in reverse); its delay starts again when it next plays.</summary>
	public virtual void ResetToBeginning()
	{
		mStarted = false;
		mFactor = (amountPerDelta < 0f) ? 1f : 0f;
		Sample(mFactor, false);
	}

	/// <summary>Applies the tween's value at the factor.</summary>
	protected abstract void OnUpdate(float factor, bool isFinished);
}
