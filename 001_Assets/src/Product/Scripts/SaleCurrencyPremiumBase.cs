/*
 * Runs a timed premium currency sale: activation starts a 1800-second window whose remaining
 * seconds live in SaveSystem, so a running sale resumes after a restart. A one-second polling
 * coroutine counts the window down, then raises the ended event and asks IAPHelper to process
 * sales again.
 */
using UnityEngine;
using System.Collections;

public abstract class SaleCurrencyPremiumBase : IAPSale
{
	private const string TIME_REMAINING_SECONDS_SAVE_KEY = "SaleCurrencyPremium::TimeRemainingSeconds";
	private const float DEACTIVATION_COROUTINE_POLL_RATE = 1f;
	private const float SALE_DURATION_SECONDS = 30 * 60;
	
	public static event System.Action on_currency_premium_sale_started_event;
	public static event System.Action on_currency_premium_sale_ended_event;

	//////////
	/// PROPERTIES
	//////////
	public static float TimeRemainingSeconds
	{
		get{ return SaveSystem.get_float(TIME_REMAINING_SECONDS_SAVE_KEY, 0f); }
		private set{ SaveSystem.set_float(TIME_REMAINING_SECONDS_SAVE_KEY, value); }
	}

	//////////
	/// METHODS
	//////////
	[System.Diagnostics.Conditional("DEBUG")]
	[System.Diagnostics.Conditional("UNITY_EDITOR")]
	public static void debug_apply_conditions()
	{
		foreach(SaleCurrencyPremiumBase sale in FindObjectsOfType<SaleCurrencyPremiumBase>())
		{
			if(sale.should_activate()) sale.activate_internal();
		}
	}
	
	[System.Diagnostics.Conditional("DEBUG")]
	[System.Diagnostics.Conditional("UNITY_EDITOR")]
	public static void debug_end_early(float seconds)
	{
		SaleCurrencyPremiumBase.TimeRemainingSeconds = seconds;
	}
	
	public static bool are_sale_conditions_met()
	{
		// Time left from an earlier activation keeps the sale on whatever the AB flag says.
		if(SaleCurrencyPremiumBase.TimeRemainingSeconds > 0f) return true;
		
		return ABVariables.SALE_ACTIVATION_CURRENCY_PREMIUM.Value;
	}
	
	//////////
	/// OVERRIDDEN METHODS
	//////////
	public override bool should_activate()
	{
		return SaleCurrencyPremiumBase.are_sale_conditions_met();
	}
	
	protected override void activate_internal()
	{
		// A new window and the started event happen only when no time remains, so reactivating
		// mid-sale just resumes the countdown.
		if(SaleCurrencyPremiumBase.TimeRemainingSeconds <= 0f)
		{
			SaleCurrencyPremiumBase.TimeRemainingSeconds = SALE_DURATION_SECONDS;
			if(on_currency_premium_sale_started_event != null) on_currency_premium_sale_started_event();
		}
		
		// Stopping first keeps a single countdown running; two would drain two seconds per tick.
		this.StopAllCoroutines();
		this.StartCoroutine(this.check_for_deactivation_coroutine());
	}
	
	protected override void deactivate_internal()
	{
	}
	
	//////////
	/// COROUTINES
	//////////
	private IEnumerator check_for_deactivation_coroutine()
	{
		while(SaleCurrencyPremiumBase.TimeRemainingSeconds > 0f)
		{
			yield return new WaitForSeconds(DEACTIVATION_COROUTINE_POLL_RATE);
			// One second is subtracted per WaitForSeconds tick, which uses Unity's scaled time and
			// runs only while the object is active.
			SaleCurrencyPremiumBase.TimeRemainingSeconds -= 1f;
		}
		if(on_currency_premium_sale_ended_event != null) on_currency_premium_sale_ended_event();
		// Clears any negative remainder, such as one left by a fractional value from
		// debug_end_early.
		SaleCurrencyPremiumBase.TimeRemainingSeconds = 0f;
		
		IAPHelper.process_sales();
	}
}
