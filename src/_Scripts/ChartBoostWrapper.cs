/*
 * Static facade with ChartBoost-style calls: ShowAd and ShowVideo open an interstitial or a
 * rewarded video through PRINOTRAUnityAds, AdReady always returns true, VideoReady asks
 * PRINOTRAUnityAds, and the other methods have empty bodies; no method uses the code argument.
 */
using UnityEngine;

public class ChartBoostWrapper 
{
	public ChartBoostWrapper()
	{	
	}
	
	public static bool Available
	{
		get 
		{
			return true;
		}
	}
	
	public static void Init(string id, string secret, bool show_first) 
	{
	}
	
	public static void ShowAd (string code)
	{
		PRINOTRAUnityAds.instance.ShowInterstitial(null);
	}
	
	public static void FetchAd (string code)
	{
	}
	
	public static bool AdReady (string code)
	{
		return true;
	}

	public static void FetchVideo (string code)
	{
	}
	
	public static void ShowVideo (string code)
	{
		PRINOTRAUnityAds.instance.ShowVideoRewardedAd(null);
	}
	
	public static bool VideoReady (string code)
	{
		return PRINOTRAUnityAds.instance.IsRewardedVideoAvailable();
	}

	public static void ShowMoreApps ()
	{
	}
	
	public static void FetchMoreApps ()
	{
	}

}
