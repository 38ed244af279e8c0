using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;


/// <summary>
/// Store state for item packs. Closing it may first offer a rewarded video, and only then returns
/// to GUITienda.
/// </summary>
public class GUIPacksStore : GUIEstadoBase {
	
    public StorePacksViewController ViewController;

    /// <summary>
    /// Guards against overlapping work. BuyPack ignores calls while a pack load or a purchase is
    /// still pending.
    /// </summary>
    private bool doingRequest = false;
	
	private bool _IronSourceConfigured = false;
	private long _videoTimestamp = 0;
	/// <summary>
	/// Once true, CerrarConVideo goes straight to GUITienda instead of offering the video again.
	/// </summary>
	private bool _videoshown = false;

	/// <summary>
	/// Failed and Skipped close at once. Finished waits for the server reward, and OnSetRecompensa
	/// closes on both success and error.
	/// </summary>
	private void OnFinalizarVideoAd(ShowResult result)
	{
		// Indicamos que ya se ha mostrado:
		_videoshown = true;
		
		// Mostramos lo que haya terminado:
		switch (result)
		{
		case ShowResult.Failed:
			// El video no se ha cargado.
			GA.API.Design.NewEvent("Video:Fallido:Escudos");
			PRINOTRADebug.LogWarning("OnFinalizarVideoAd: Ad failed !");
				
			// Mostrar lo que teniamos que mostrar:
			OnCerrar();
			break;
		case ShowResult.Finished:
			// El video se ha mostrado completamente
			GA.API.Design.NewEvent("Video:Mostrado:Escudos");
			GA.API.Design.NewEvent("Video:Terminado:Escudos");
				
			// Seconds since the Unix epoch. For example, 1970-01-02 00:00 UTC gives 86400.
			long tstamp = (long)((DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0)).TotalSeconds);
			StartCoroutine(UtilidadesRedCupones.SetRecompensaVideo(item_key, tstamp, OnSetRecompensa));
				
			break;
		case ShowResult.Skipped:
			// El video se ha mostrado, pero se ha saltado
			GA.API.Design.NewEvent("Video:Mostrado:Escudos");
			GA.API.Design.NewEvent("Video:Saltado:Escudos");
				
			// Mostrar lo que teniamos que mostrar:
			OnCerrar();
			break;
		}
	}
	
	private void OnSetRecompensa(ErrorRedBase error, RecompensaMision recompensa)
	{
		// Every branch ends in OnCerrar. With _videoshown already set, that leads to GUITienda.
		if (error.isOK)
		{
			// Ponemos a cargar un nuevo video
			ChartBoostWrapper.FetchVideo("None");
			
			// Hemos recibido la llamada!
			GA.API.Design.NewEvent("Video:RecompensaOK:Escudos");
				
			ErrorRedBase msgpremio = Config.Localizacion.GetMensaje("regalo_video_exito");
			if (msgpremio != null)
			{
				ColaMensajes.EncolarMensajeObtencionesRecompensasGenerico(
					recompensa, 
					msgpremio.titulo, msgpremio.mensaje, OnAceptarForm, msgpremio.imagen
				);
				// Mostrar lo que teniamos que mostrar:
				OnCerrar();
			}
			else
			{
				// Mostrar lo que teniamos que mostrar:
				OnCerrar();
			}

			if (recompensa != null)
			{
				if (recompensa.escudos > 0)
					GA.API.Design.NewEvent("EscudosGanados:VideoRecompensa", recompensa.escudos);
				if (recompensa.creditos > 0)
					GA.API.Design.NewEvent("DineroGanado:VideoRecompensa", recompensa.creditos);
				if (recompensa.tickets > 0)
					GA.API.Design.NewEvent("TicketsGanados:VideoRecompensa", recompensa.tickets);
			}
			else
				PRINOTRADebug.LogWarning("OnSetRecompensa: Recompensa == null !");
			
			// DontRequireReceiver keeps this from logging an error when no object handles the
			// message.
			StateManager.Instance.gameObject.BroadcastMessage("DesactivarTelevision", SendMessageOptions.DontRequireReceiver);
		}
		else
		{
			GA.API.Design.NewEvent("Video:RecompensaFalla:Escudos");
			ColaMensajes.EncolarMensajeBasicoServer(error);
			// Mostrar lo que teniamos que mostrar:
			OnCerrar();
		}
	}
	
	private void OnAceptarForm(bool acc)
	{
			
	}
	
	// IRONSOURCE
	private void IronSourceVideoRewardedCallback(IronSourcePlacement placement)
	{
		OnFinalizarVideoAd(ShowResult.Finished);
	}
	
	private void IronSourceVideoClosedCallback()
	{
		OnFinalizarVideoAd(ShowResult.Skipped);
	}
	
    // Prepara lo necesario para mostrarse
	public override void BeginState() 
	{
		base.BeginState();
		pnFullScreen.MostrarFondo("fondotiendazoom");


        // Packs are requested only when the cached list is null or empty. Otherwise the cached
        // list is reused and the guard is cleared.
        if (DatosJugador.Jugador.tienda.packs == null || DatosJugador.Jugador.tienda.packs.Count == 0)
        {
            doingRequest = true;
            StartCoroutine("LoadPacks");
        }
        else        
            doingRequest = false;
	}

    public IEnumerator LoadPacks()
    {
        pnFullScreen.ShowLoading(true);
        DatosJugador.ActualizarDatosTiendaPacks();
        if (DatosJugador.Jugador.equipo == null)
            DatosJugador.ActualizarEquipo();
        if (DatosJugador.Jugador.equipamiento == null)
            DatosJugador.ActualizarEquipamiento();
        while (DatosJugador.ObtenerDatosJugador().ResolviendoPeticiones) yield return new WaitForEndOfFrame();
        
        ViewController.Refresh();

        pnFullScreen.ShowLoading(false);
        // Cleared only after the refresh, so BuyPack stays blocked for the whole load.
        doingRequest = false;
    }

	// Finaliza el estado, por lo que hay que limpiar y quitar lo que no se necesite
	// para la prox ventana
	public override void EndState()
	{
		ViewController.RestorePlayerEquipment();
		
		base.EndState();
	}

public void OnCerrar()
{
	// Cerrar con el video:
	CerrarConVideo();
}

	
private void CerrarConVideo()
{
	// Si el jugador no tiene publicidad => no se muestra el video
	if (Config.ConfigActual.config.publicidadpagadores && DatosJugador.Jugador.sinpublicidad)
		_videoshown = true;
	
	// Por defecto el video no se ha mostrado:
	if (!_videoshown)
	{
		// Mostrar mensaje de confirmacion:
		ColaMensajes.EncolarMensajeBasicoServerConfirmacion(Config.Localizacion.GetMensaje("mensaje_ver_video"), 
		delegate(bool acept) 
		{
			if (acept)
			{
				// Tomar el timestamp
				long tstamp = (long)((DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0)).TotalSeconds);
				_videoTimestamp = tstamp;
				
				// Mostrar el video
				ShowOptions options = new ShowOptions { resultCallback = OnFinalizarVideoAd };
				PRINOTRAUnityAds.instance.ShowVideoRewardedAd(options);
			}
			else
			{
				// El video no se ha enseñado! ... asi que ya no se va a enseñar ...
				_videoshown = true;
				
				// Cerrar
				OnCerrar();
			}
		});
	}
	else
	{
		// Cerrar como es habitual:
		CloseAndGotoState("GUITienda");
	}
}
	

    string item_key= "abandon_in_app_purchase";

	
    public void BuyPack(PackTienda pack, DatosJugador.JugadorCallback callback) 
    {
        if (!doingRequest)
        {
            // Repeat taps are dropped until the purchase callback runs.
            doingRequest = true;
            pnFullScreen.ShowLoading(true);
            DatosJugador.ComprarPack(pack, 0,
                delegate (bool requestOK) 
                {
                    pnFullScreen.ShowLoading(false);
                    // Cleared before checking the result, so a failed purchase also re-enables
                    // buying.
                    doingRequest = false;
                    if (requestOK)
                    {
                        Equipo equipo = DatosJugador.Jugador.equipo;
                        DatosJugador.Jugador.equipamiento.ActualizarEquipados(equipo);
                        // Removing the bought pack hides it on refresh. Once the list is empty,
                        // the next BeginState reloads the packs.
                        DatosJugador.Jugador.tienda.packs.Remove(pack);
                        ViewController.Refresh();
                        GA.API.Design.NewEvent("EscudosGastados:CompraPack", (float)pack.GetCoste(0));
                    }
                    if (callback != null)
                        callback.Invoke(requestOK);
                });
        }
    }

	
}
