using UnityEngine;
using UnityEngine.Advertisements;

/// <summary>
/// Puente del juego con Unity Ads: vídeos con recompensa e intersticiales. <br></br>
/// 
/// El resultado de cada anuncio llega al llamante por ShowOptions.resultCallback
/// (ShowResult.Failed si no había anuncio, y el juego sigue el camino de "sin vídeo").
/// </summary>
public class PRINOTRAUnityAds
{
	private const string ZonaVideoRecompensa = "rewardedVideo";	// Placement de Unity Ads para vídeos con recompensa
	private const string ZonaIntersticial = "video";				// Placement por defecto para intersticiales

	private static PRINOTRAUnityAds _instance = null;

	public static PRINOTRAUnityAds instance
	{
		get
		{
			if (_instance == null)
				_instance = new PRINOTRAUnityAds();
			return _instance;
		}
	}

	/// <summary>
	/// Indica si hay un vídeo con recompensa listo para mostrarse
	/// </summary>
	public bool IsRewardedVideoAvailable()
	{
		return Advertisement.IsReady(ZonaVideoRecompensa);
	}

	/// <summary>
	/// Muestra un vídeo con recompensa. El resultado llega por options.resultCallback
	/// </summary>
	public void ShowVideoRewardedAd(ShowOptions options)
	{
		Mostrar(ZonaVideoRecompensa, options);
	}

	/// <summary>
	/// Muestra un intersticial (en la zona configurada en AdManager, si la hay)
	/// </summary>
	public void ShowInterstitial(ShowOptions options)
	{
		string zona = string.IsNullOrEmpty(AdManager.UnityAdsInterstitialZoneId) ? ZonaIntersticial : AdManager.UnityAdsInterstitialZoneId;
		Mostrar(zona, options);
	}

	private void Mostrar(string zona, ShowOptions options)
	{
		if (options == null)
			options = new ShowOptions();

		if (!Advertisement.IsReady(zona))
			Debug.LogWarning("PRINOTRAUnityAds: anuncio no listo en la zona " + zona);

		// Unity Ads avisa por options.resultCallback (Failed si no había anuncio que mostrar)
		Advertisement.Show(zona, options);
	}
}
