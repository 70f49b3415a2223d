// Stand-in for NGUI: TweenAlpha, tweens the alpha of the widget or panel on its object (or the first one below it).
using UnityEngine;

public class TweenAlpha : UITweener
{
	[Range(0f, 1f)] public float from = 1f;
	[Range(0f, 1f)] public float to = 1f;

	[System.NonSerialized] UIRect mRect;

	UIRect cachedRect
	{
		get
		{
			if (mRect == null)
			{
				mRect = GetComponent<UIRect>();
				if (mRect == null) mRect = GetComponentInChildren<UIRect>();
			}
			return mRect;
		}
	}

	protected override void OnUpdate(float factor, bool isFinished)
	{
		UIRect rect = cachedRect;
		if (rect != null) rect.alpha = Mathf.Lerp(from, to, factor);
	}
}
