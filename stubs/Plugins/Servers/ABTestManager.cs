// Stand-in for the studio's A/B-test client (Leanplum behind ABTestManager). There is no A/B server here:
// initialize() asks for the variable downloads and they finish at once with no server variants, so
// all_ab_variable_data stays empty and every ABVariable keeps its local default. The network timeouts and the
// advertiser id are kept; advance_to_state records the game's current state (a UI name, "Level", or null).
using System;
using System.Collections.Generic;

public class ABTestManager : Singleton<ABTestManager>
{
	#region Nested Types

	public class ABVariableData
	{
		public string LeanplumName;
		public object LeanplumValue;
		public string LocalName;
		public object LocalValue;
	}

	#endregion

	#region Member Variables

	// The server's variants, looked up by ABVariableBase through LocalName. No server: none.
	public static List<ABVariableData> all_ab_variable_data = new List<ABVariableData>();

	private int m_start_timeout = 0;
	private int m_download_timeout = 0;
	private string m_advertiser_id = string.Empty;
	private string m_state = null;

	#endregion

	#region Events

	public static event Action OnDownloadsFinished;

	#endregion

	#region Interface

	public void set_network_timeout(int start_timeout, int download_timeout)
	{
		m_start_timeout = start_timeout;
		m_download_timeout = download_timeout;
	}

	public void initialize(string advertiser_id)
	{
		m_advertiser_id = advertiser_id ?? string.Empty;

		// Nothing to download: the downloads are finished.
		if (OnDownloadsFinished != null) {
			OnDownloadsFinished();
		}
	}

	public void advance_to_state(string state)
	{
		m_state = state;
	}

	#endregion
}
