// Stand-in for the studio's ad mediation SDK (AdSystem: interstitials and incentivized videos/offer wall).
// No ad network is reachable here, so no ad or offer is ever available: an incentivized request answers
// OnIncentivizedFailedEvent on the next frame, show_interstitial answers that no interstitial is available,
// and no reward is ever granted.
using System;

public struct RewardGrantedInfo
{
	public string m_provider_name;
	public int m_reward_amount;
	public string m_placement;

	public RewardGrantedInfo(string provider_name, int reward_amount, string placement)
	{
		m_provider_name = provider_name;
		m_reward_amount = reward_amount;
		m_placement = placement;
	}
}

public struct RewardFailedInfo
{
	public string m_provider_name;
	public string m_reason;

	public RewardFailedInfo(string provider_name, string reason)
	{
		m_provider_name = provider_name;
		m_reason = reason;
	}
}

public delegate void RewardGrantedDelegate(ref RewardGrantedInfo info);
public delegate void RewardFailedDelegate(ref RewardFailedInfo info);

public static class AdSystem
{
	#region Events

	public static event Action OnIncentivizedFailedEvent;
	public static event Action OnInterstitialDisplayedEvent;
	public static event Action OnInterstitialDismissedEvent;
	public static event RewardGrantedDelegate OnRewardGrantedEvent;
	public static event RewardFailedDelegate OnRewardFailedToGrantEvent;

	#endregion

	#region Properties

	// Busy while an ad is on screen; none ever is here.
	public static bool IsBusy { get { return false; } }

	#endregion

	#region Interface

	// Picks the ad networks' profile for the store the build targets; there are no ad networks here.
	public static void request_profile(string store)
	{
	}

	// Whether an interstitial could be requested for the placement: none is ever available here.
	public static bool show_interstitial(string placement)
	{
		return false;
	}

	public static void show_incentivized(string placement)
	{
		PluginCallbackQueue.post(() => {
			if (OnIncentivizedFailedEvent != null) {
				OnIncentivizedFailedEvent();
			}
		});
	}

	#endregion
}
