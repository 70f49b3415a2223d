// Stand-in for the studio's cross-promotion client. setup() reads the waterfall of promoted packages from the
// CROSS_PROMO_* A/B variables and works out the promoted game and its art URLs; the art would come from the
// promotion CDN, which is not reachable here, so ButtonTexture and PopupTexture stay null and the game keeps
// the feature hidden. decline() and download() report the player's choice; no store page is opened and no
// install is ever detected. The art file names under the CDN folder are this stand-in's own.
using System;
using UnityEngine;

public static class CrossPromo
{
	#region Member Variables

	private const string CDN_URL = "http://crosspromo-s3.example/";
	private const string MARKET_URL_TEMPLATE = "market://details?id={0}";

	#endregion

	#region Events

	public static event Action<string> on_cross_promo_download_event;
	public static event Action<string> on_cross_promo_decline_event;
	public static event Action<string> on_cross_promo_installed_event;

	#endregion

	#region Properties

	// The art is never downloaded here.
	public static Texture ButtonTexture { get { return null; } }
	public static Texture PopupTexture { get { return null; } }

	public static string[] PackageNameList { get; private set; } = new string[0];
	public static string PackageName { get; private set; } = string.Empty;
	public static string GameName { get; private set; } = string.Empty;
	public static string ButtonURL { get; private set; } = string.Empty;
	public static string PopupURL { get; private set; } = string.Empty;
	public static string MarketFilename { get; private set; } = string.Empty;
	public static string MarketURL { get; private set; } = string.Empty;

	#endregion

	#region Interface

	public static void setup()
	{
		PackageNameList = ABVariables.CROSS_PROMO_WATERFALL.Value.Split(new char[] { ',', ';', '\n', ' ' }, StringSplitOptions.RemoveEmptyEntries);

		// The first package of the waterfall that is not installed; no installed package can be seen from here.
		PackageName = (PackageNameList.Length > 0) ? PackageNameList[0] : string.Empty;
		GameName = PackageName.Substring(PackageName.LastIndexOf('.') + 1);

		string folder_url = string.Format("{0}{1}/", CDN_URL, GameName.ToLower());
		ButtonURL = string.Format("{0}button_{1}.png", folder_url, ABVariables.CROSS_PROMO_BUTTON_VARIANT.Value);
		PopupURL = string.Format("{0}popup_{1}.png", folder_url, ABVariables.CROSS_PROMO_POPUP_VARIANT.Value);
		MarketFilename = string.Format("{0}market.txt", folder_url);
		MarketURL = string.IsNullOrEmpty(PackageName) ? string.Empty : string.Format(MARKET_URL_TEMPLATE, PackageName);
	}

	public static void decline()
	{
		if (on_cross_promo_decline_event != null) {
			on_cross_promo_decline_event(PackageName);
		}
	}

	public static void download()
	{
		if (on_cross_promo_download_event != null) {
			on_cross_promo_download_event(PackageName);
		}
	}

	#endregion
}
