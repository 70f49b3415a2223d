/*
 * Shows rotating hint text while the next scene loads in the background with activation held back.
 * It lets the scene activate once advertiser-ID and A/B-test setup finish, fail or time out. init
 * starts the load once per run and waits for an advertiser ID, which leads to init_leanplum. The
 * two timeout coroutines, the downloads-finished listener and the exception path can each call
 * activate_scene. Download time, timeouts and exceptions are sent as metrics.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Collections;

public class LoadingSceneLogic : MonoBehaviour
{
	private const float PLUGIN_ARBITRARY_PROGRESS = 0.30f; // estimated progress consumed by plugin settings and data

	[SerializeField] private string     m_scene_name;
	[SerializeField] private UILabel    m_label_hints;
	[SerializeField] private float      m_change_delay;
	[SerializeField] private int		m_advertiser_id_timeout;
	[SerializeField] private int		m_leanplum_download_timeout;
	[SerializeField] private int		m_leanplum_start_timeout;
	[SerializeField] private bool		m_editor_leanplum_disabled = false;
	[SerializeField] private bool 		m_editor_wait_for_key = false;

	public static float             LeanplumTimeStart      { get; private set; }
	/// <summary>
	/// Static, so it outlives this scene and stops init from running more than once in an
	/// application run.
	/// </summary>
	public static bool              LoadingSceneShown      { get; private set; }

	private AsyncOperation          m_async;

	private float               	m_time_until_string_change;
	private bool 					m_is_ab_test_manager_download_finished = false;

	/// <summary>
	/// Removes itself before tracking, so DownloadTime is sent once; being static, it is not
	/// removed in OnDestroy.
	/// </summary>
	private static void on_static_downloads_finished_listener()
	{
		ABTestManager.OnDownloadsFinished -= on_static_downloads_finished_listener;
						
		track_leanplum_metrics("DownloadTime");
	}

	/// <summary>
	/// Sends the seconds since LeanplumTimeStart under the given key; a start of 2.0 and a current
	/// time of 5.5 sends "3.5". The exception path uses the exception text as the key.
	/// </summary>
	private static void track_leanplum_metrics(string key)
	{
		string download_time = (Time.realtimeSinceStartup - LeanplumTimeStart).ToString();
		
		Dictionary<string, string> event_params = new Dictionary<string, string>();
		event_params[key] = download_time;
		
		MetricEventData event_data = new MetricEventData("Leanplum", "Plugins", event_params);
		GameMetrics.track_event(event_data);
	}

	private void change_text()
	{
		m_label_hints.text        = StringDefinitions.get_loading_screen_string();
		m_time_until_string_change = m_change_delay;
	}

	private void activate_scene()
	{
		// m_async stays null until init starts the load, so earlier calls do nothing; repeated
		// calls only set the flag again.
		if (m_async != null)
		{
			m_async.allowSceneActivation = true;
		}
	}

	private IEnumerator advertiser_id_timout_coroutine()
	{
		yield return new WaitForSeconds(m_advertiser_id_timeout);

		// If an ID did arrive, the Leanplum path is left to activate the scene.
		if (DeviceUtilities.IsAdvertiserIDObtained)
			yield break;
		
		activate_scene();
	}

	private void on_advertiser_id_obtained_listener(string id)
	{
		if (Application.isEditor)
		{
			if (m_editor_leanplum_disabled)
			{
				activate_scene();
				return;
			}

			// In the editor the reported ID is replaced by the device identifier.
			id = SystemInfo.deviceUniqueIdentifier;
		}

		// Has to be at Loading Scene because resouces are found for downloaded for leanplum response files.
		init_leanplum(id);
	}

	private void init_leanplum(string id)
	{
		LeanplumTimeStart = Time.realtimeSinceStartup;

		ABTestManager.Instance.set_network_timeout(m_leanplum_start_timeout, m_leanplum_download_timeout);
		ABTestManager.OnDownloadsFinished += this.on_downloads_finished_listener;
		ABTestManager.OnDownloadsFinished += LoadingSceneLogic.on_static_downloads_finished_listener;

		try
        {
			ABTestManager.Instance.initialize(id);		 	
		 	StartCoroutine(leanplum_time_out_coroutine());
		}
		catch (Exception e)
		{
			track_leanplum_metrics(e.ToString());
			activate_scene();
		}
	}

	private IEnumerator leanplum_time_out_coroutine()
	{
		// Waits for the longer of the two timeouts so neither phase is cut short.
		float time_out = Mathf.Max(m_leanplum_start_timeout, m_leanplum_download_timeout);
		yield return new WaitForSeconds(time_out);

		if (m_is_ab_test_manager_download_finished)
			yield break;

		track_leanplum_metrics("TimeOut");
		activate_scene();
	}

	private void on_downloads_finished_listener()
	{
		// Lets the timeout coroutine exit without sending TimeOut.
		m_is_ab_test_manager_download_finished = true;
		ABTestManager.OnDownloadsFinished -= this.on_downloads_finished_listener;

		activate_scene();
	}
	
	private void init()
	{
		if (LoadingSceneShown)
			return;

		LoadingSceneShown = true;

		change_text();
				
		m_async = Application.LoadLevelAsync(m_scene_name);
		// The scene loads but does not replace this one until activate_scene allows it.
		m_async.allowSceneActivation = false;

		try
		{
			DeviceUtilities.OnAdvertiserIDObtained += on_advertiser_id_obtained_listener;
		}
		catch(Exception e)
		{
			// don't let an error thrown at this point screw everything up!
		}

		StartCoroutine(advertiser_id_timout_coroutine());
	}

	private void Update()
	{
		// Pairs with m_editor_wait_for_key, which skips init in Start; LoadingSceneShown makes
		// extra key presses do nothing.
		if (Application.isEditor && Input.anyKeyDown)
		{
			init();
		}

		// change_text resets this to m_change_delay, so the hint changes every m_change_delay
		// seconds.
		m_time_until_string_change -= Time.deltaTime;
		
		if (m_time_until_string_change <= 0.0f)
		{
			change_text();
		}
	}
	
	private void Start()
	{
		if (Debug.isDebugBuild)
		{
			DebugManager.LogLevel = LogLevel.Verbose;
		}

		if (Application.isEditor && m_editor_wait_for_key)
			return;

		GameHelper.wait_to_call(this, init);
	}
	
	private void OnDestroy()
	{
		ABTestManager.OnDownloadsFinished -= this.on_downloads_finished_listener;
		DeviceUtilities.OnAdvertiserIDObtained -= on_advertiser_id_obtained_listener;
	}
}
