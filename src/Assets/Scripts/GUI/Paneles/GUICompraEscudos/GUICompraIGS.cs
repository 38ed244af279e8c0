/*
 * Runs the in-game store for money when Dinero is true and for shields otherwise.
 * ConfigurarWidgets downloads the server catalog, and GetCatalogo keeps it in the static Catalogo.
 * UpdateProductDatabase then asks PurchaseManager for store prices and merges them in through
 * ActualizarCatalogoExterno, and RellenarFormulario builds one grid row per available package.
 * OnComprar starts a purchase whose result arrives in VerificarRecibo, which reads the package
 * kept in _paqueteAComprar. Closing goes through CerrarConVideo, which first offers a rewarded
 * video unless _videoshown is set; the ad result flows through OnFinalizarVideoAd and
 * OnSetRecompensa.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Globalization;
using GooglePlayGames.BasicApi;
using UnityEngine.Advertisements;
using Firebase.Analytics;

public class GUICompraEscudos : GUIPanelesFront {
		#region Componentes
		///<summary>Tabla con los elementos a comprar</summary>
		public UIGrid tbElementos;

		///<summary>Label con el numero de coins actuales</summary>
		public UILabel lbValorActual;

		///<summary>Prefabs con el paquete a visualizar</summary>
		public GameObject PrefabPaquete;

		///<summary>Prefabs con el paquete a visualizar</summary>
		public GameObject PrefabPaqueteGratis;

		///<summary>Elemento con el spinner de la compra</summary>
		public GameObject SpinnerCompra;
		#endregion


		#region Propiedades
		///<summary>Propiedad interna para indicar si son monedas o escudos</summary>
		public bool Dinero = false;

		///<summary>Object with banner reference</summary>
		public UITexture texBanner;

		public UILabel labBanner;
		#endregion


		#region Atributos
		///<summary>Catalogo de productos</summary>
		private PurchaseManager.Product[] _catalogoProductosInterno;

		///<summary>Product a comprar</summary>
		private string _productoAComprar;

		///<summary>Paquete a comprar</summary>
		private CambioPaquete _paqueteAComprar;

		///<summary>Indica si IronSource esta configurado</summary>
		private bool _IronSourceConfigured;
	#endregion

		/// <summary>
	/// Timestamp del video que añade coins gratis
	/// </summary>
	private long _videoTimestamp;
	/// <summary>
	/// Once true, OnCerrar closes the panel directly instead of offering the rewarded video. Each
	/// path that closes after a purchase, an error or a prompt answer sets it first, so the offer
	/// is not repeated.
	/// </summary>
	private bool _videoshown;
	/// <summary>
	/// Seconds to wait for PurchaseManager to become ready. UpdateProductDatabase waits one second
	/// per check, so 10.0 allows ten checks before giving up.
	/// </summary>
	public float StoreTimeout = 10.0f;
	private string item_key = "abandon_in_app_purchase";


	/// <summary>
	/// Handles the rewarded ad result: skipped or failed closes the panel, and finished asks the
	/// server for the reward. Setting _videoshown first makes those OnCerrar calls close instead of
	/// prompting again.
	/// </summary>
	void OnFinalizarVideoAd(ShowResult result)
    {
        _videoshown = true;
        switch (result)
        { 
            case ShowResult.Skipped:
                GA.API.Design.NewEvent("Video:Mostrado:Escudos");
                GA.API.Design.NewEvent("Video:Saltado:Escudos");
                OnCerrar();
                break;
            case ShowResult.Finished:
                GA.API.Design.NewEvent("Video:Mostrado:Escudos");
                GA.API.Design.NewEvent("Video:Terminado:Escudos");
                Padre.ShowLoading(true);
                long timestamp = (long)(DateTime.UtcNow - (new DateTime(1970, 1, 1, 0, 0, 0))).TotalSeconds;

                StartCoroutine(UtilidadesRedCupones.SetRecompensaVideo(item_key, timestamp,  OnSetRecompensa));
                break;
            case ShowResult.Failed:
                GA.API.Design.NewEvent("Video:Fallido:Escudos");
                PRINOTRADebug.LogWarning("OnFinalizarVideoAd: Ad failed !");
                OnCerrar();
                break;
        }
    }

    /// <summary>
    /// Server answer to the reward request; the loading overlay shown in OnFinalizarVideoAd is
    /// hidden on every outcome.
    /// </summary>
    void OnSetRecompensa(ErrorRedBase error, RecompensaMision recompensa)
    {
        Padre.ShowLoading(false);

        if (error.isOK) {
            ChartBoostWrapper.FetchVideo("None");
            GA.API.Design.NewEvent("Video:RecompensaOK:Escudos");

            ErrorRedBase mensaje = Config.Localizacion.GetMensaje("regalo_video_exito");

            // Both branches close the store; the reward popup is queued only when the localized
            // message exists.
            if (mensaje != null)
            {
                ColaMensajes.EncolarMensajeObtencionesRecompensasGenerico(recompensa, mensaje.titulo, mensaje.mensaje, OnAceptarForm, mensaje.imagen);
                OnCerrar();
            }
            else {
                OnCerrar();
            }

            if (recompensa != null) {
                if (recompensa.escudos > 0) {
                    GA.API.Design.NewEvent("EscudosGanados:VideoRecompensa", recompensa.escudos);
                }

                if (recompensa.creditos > 0) {
                    GA.API.Design.NewEvent("DineroGanado:VideoRecompensa", recompensa.creditos);
                }

                if (recompensa.tickets > 0) {
                    GA.API.Design.NewEvent("TicketsGanados:VideoRecompensa", recompensa.tickets);
                }
            }
            else
            {
                PRINOTRADebug.LogWarning("OnSetRecompensa: Recompensa == null !");
            }

            // Sent to every object under the StateManager; DontRequireReceiver keeps it from
            // logging an error when no object handles it.
            StateManager.Instance.gameObject.BroadcastMessage("DesactivarTelevision", SendMessageOptions.DontRequireReceiver);
        }
        else {
            GA.API.Design.NewEvent("Video:RecompensaFalla:Escudos");

            ColaMensajes.EncolarMensajeBasicoServer(error);
            OnCerrar();
        }
    }

	void OnAceptarForm(bool acc) {
    }

	#region Mediation Callbacks
	/// <summary>
	/// Mediation callbacks are mapped onto the same handler: a granted reward counts as a finished
	/// video and a close as a skipped one.
	/// </summary>
	void IronSourceVideoRewardedCallback(IronSourcePlacement placement)
	{
		OnFinalizarVideoAd(ShowResult.Finished);
	}

	void IronSourceVideoClosedCallback()
	{
		OnFinalizarVideoAd(ShowResult.Skipped);
	}
	#endregion

	#region Sobreescritura de Métodos de PanelFront
		/// <summary>
		/// Without an account this only queues a no-user message, and not on Kindle. With an
		/// account it starts the catalog download and shows the current balance meanwhile.
		/// </summary>
		protected override void ConfigurarWidgets(MensajeGUI mensaje) {
			base.ConfigurarWidgets(mensaje);

			if(Config.Cuenta != null) {
				bool descargado = false;
				
				//Dejamos los contenidos a nulo
				Catalogo.Dinero = null;
				Catalogo.Escudos = null;

				//Descargamos el catalogo si ya está en memoria
				if(Dinero && Catalogo.Dinero != null) {
					descargado = true;
				}
				else if(! Dinero && Catalogo.Escudos != null) {
					descargado = true;
				}

				//Descargamos del Server si aún no lo está.
				if(! descargado) {
					// The spinner stays up until RellenarFormulario hides it through
					// BloquearProductos, or until an error or timeout path hides it.
					StartCoroutine(UtilidadesRedTienda.GetCatalogo(Dinero, GetCatalogo));
					NGUITools.SetActive(SpinnerCompra, true);
				}
				else {
					NGUITools.SetActive(SpinnerCompra, false);
					RellenarFormulario();
				}

				// Both formats print the whole number with the current culture's thousands
				// separator, e.g. 12345 becomes 12,345 under en-US.
				if(Dinero) {
					lbValorActual.text = string.Format("{0:#,0}", DatosJugador.Jugador.recursos.creditos);
				}
				else {
					lbValorActual.text = DatosJugador.Jugador.recursos.escudos.ToString("N0");
				}
			}
			else {
				if (!BALF_Settings.Instance.IsKindle)
				{
					ColaMensajes.EncolarMensajeBasico(I18N.GetString("compra_sinusuario_titulo"), I18N.GetString("compra_sinusuario_cuerpo"));
				}
			}

			//Activamos o desactivamos la publi si procede
			if (Config.ConfigActual.config.publicidadpagadores && DatosJugador.Jugador.sinpublicidad)
			{
				// The ad banner is hidden when the config exempts paying players from ads and this
				// player is ad-free; CerrarConVideo skips the video offer on the same condition.
				texBanner.enabled = false;
				labBanner.enabled =false;
			}
	}


		/// <summary>
		/// Recupera el Catalogo de IGS
		/// </summary>
		private void GetCatalogo(ErrorRedBase error, CambioPaquete[] status) {
			// On success the catalog is cached in Catalogo for the current mode and the store
			// lookup starts. On failure the error is queued and the panel closes without the video
			// offer.
			if(error.isOK) {
				if (Dinero) {
					Catalogo.Dinero = status;
				}
				else {
					Catalogo.Escudos = status;
				}

				//Updateamos el catalogo local
				StartCoroutine("UpdateProductDatabase");
			}
			else {
				NGUITools.SetActive(SpinnerCompra, false);
				ColaMensajes.EncolarMensajeBasico(error.titulo, error.mensaje);
                _videoshown = true;
                OnCerrar();
			}
		}

		/// <summary>
		/// Actualiza la base de datos local y la añade a la externa
		/// </summary>
		private IEnumerator UpdateProductDatabase() {
			//Obtenemos el catálogo externo
			CambioPaquete[] cat = Dinero ? Catalogo.Dinero : Catalogo.Escudos;

			int timecounter = 0;
			PurchaseManager purchase = PurchaseManager.Instance;

			// Every package id is registered, free ones included, before FetchProducts asks the
			// store for them.
			foreach (CambioPaquete paquete in cat) {
					purchase.AddProductId(paquete.product);
			}
		
			//Iniciamos el servicio de compras in-game
			purchase.FetchProducts();

			//Esperamos a que la base de datos se haya inicializado
			while(!purchase.Ready) {
				yield return new WaitForSeconds(1);

			    timecounter ++;
                // timecounter counts one-second waits, so with StoreTimeout 10.0 the timeout hits
                // on the tenth check, about ten seconds in.
                if (timecounter >= StoreTimeout)
                {
                    PRINOTRADebug.LogWarning("Timeout while waiting for store !");

                    if (!BALF_Settings.Instance.IsKindle)
                    {
                        ColaMensajes.EncolarMensajeBasico(I18N.GetString("appstore_timeout_titulo"), I18N.GetString("appstore_timeout"));
                    }

                    // Closes without the video offer and ends the coroutine, so the form is not
                    // filled.
                    OnCerrarForce();
                    yield break;
                }
			}
	
			if(purchase.Ready) {
				//Obtenemos la lista de productos disponibles
				List<string> listaidproductos = new List<string>();

				foreach (CambioPaquete paquete in cat) {
					// Free packages (escudosgratis not 0) have no store product and are left out
					// of the price lookup.
					if (paquete.escudosgratis == 0)
					{
						listaidproductos.Add(paquete.product);
					}
				}
			
			
				//Obtenemos los detalles de la tienda IGS
				_catalogoProductosInterno = purchase.GetProductList(listaidproductos.ToArray());
			
				//Actualizamos el catálogo externo
				foreach(PurchaseManager.Product producto in _catalogoProductosInterno) {
					ActualizarCatalogoExterno(producto);
				}
			}
	
			RellenarFormulario();
		}

		/// <summary>
		/// Actualiza el  catálogo externo con los detalles del producto
		/// </summary>
		private void ActualizarCatalogoExterno(PurchaseManager.Product producto) {
            Debug.Log("Actualizando catálogo externo");
			CambioPaquete[] cat = Dinero ? Catalogo.Dinero : Catalogo.Escudos;

			foreach (CambioPaquete paquete in cat) {
                // Each call marks all free packages available. A paid package is updated only when
                // its product id equals producto.id; it then takes the store's currency code,
                // cents and display price and becomes available.
                if (paquete.escudosgratis != 0) {
                    //Se trata de un paquete gratis
                    paquete.noDisponible = false;
                }
                else if (paquete.product.CompareTo(producto.id) == 0) {
					paquete.moneda = producto.currency_code;
					paquete.centimos = producto.cents;
					paquete.precioDisplay = producto.price;
					paquete.noDisponible = false;
				}
			}
		}

		/// <summary>
		/// Limpieza del formulario
		/// </summary>
		private void LimpiarFormulario() {
			//Borramos los elementos de la lista para repintarla
			List<GameObject> lChild = new List<GameObject>();

			// Children are copied into a list first because DestroyImmediate detaches them at
			// once, which would disturb iteration over the transform.
			foreach (Transform child in tbElementos.gameObject.transform) {
				lChild.Add(child.gameObject);
			}
			lChild.ForEach(delegate(GameObject child) {
				GameObject.DestroyImmediate(child.gameObject);
			});

			tbElementos.repositionNow = true;
		}
	
		/// <summary>
		/// Pinta el formulario
		/// </summary>
		private void RellenarFormulario() {
			LimpiarFormulario();

			//Recorremos el catalogo y vamos mostrando las columnas
			CambioPaquete[] cat = Dinero ? Catalogo.Dinero : Catalogo.Escudos;

			foreach (CambioPaquete paquete in cat) {
                Debug.Log("Actualizando catálogo externo producto " + paquete.id + " gratis " + paquete.escudosgratis);

                // Packages still flagged unavailable are not shown; ActualizarCatalogoExterno is
                // what clears the flag.
                if (paquete.noDisponible) {
					continue;
				}

				GameObject prefab = paquete.escudosgratis == 0 ? PrefabPaquete : PrefabPaqueteGratis;

				//Añadimos los hijos a la columna
				GameObject child = NGUITools.AddChild(tbElementos.gameObject, prefab);
				// Zero-padding to ten digits makes name order match quantity order, e.g. 500
				// becomes 0000000500 and sorts before 0000001200.
				child.name = paquete.cantidad.ToString("D10");

				//Personalizamos el paquete con la valoracion
                if (paquete.escudosgratis != 0) {
                    // Free rows only get the controller; paid rows also receive the package data
                    // through Asignar.
                    PaqueteGratis paqueteGratis = child.GetComponent<PaqueteGratis>();

                    paqueteGratis.Controlador = gameObject;
                }
                else {
                    PaqueteEscudos paqueteEscudos = child.GetComponent<PaqueteEscudos>();

                    paqueteEscudos.Asignar(paquete);
                    paqueteEscudos.Controlador = gameObject;
                }
			}
		
			//Reorganizamos la tabla
			tbElementos.repositionNow = true;
			BloquearProductos(false);

			if(Dinero) {
				lbValorActual.text = string.Format("{0:#,0}", DatosJugador.Jugador.recursos.creditos);
			}
			else {
				lbValorActual.text = DatosJugador.Jugador.recursos.escudos.ToString("N0");
			}
		}
		#endregion
	
		#region Eventos UI
		/// <summary>
		/// Se comunica una compra
		/// </summary>
		public void OnComprar(CambioPaquete paquete) {
		    // Package and product are kept until VerificarRecibo, which reads the package for
		    // analytics and then clears both.
		    AppsflyerStart.instance.SetPurchaseData(paquete.precio.ToString(), paquete.cantidad.ToString(), paquete.moneda);
			_productoAComprar = paquete.product;
			_paqueteAComprar = paquete;
		
			// VerificarRecibo is the callback; the rows stay locked behind the spinner until it
			// runs.
			PurchaseManager.Instance.StartPurchase(paquete.id.ToString(), _productoAComprar, Dinero, VerificarRecibo);
			BloquearProductos(true);
		}

		public void OnComprarGratis(PaqueteGratis paquete) {
            // Hands over to the free shields message and closes without the video offer.
            ColaMensajes.EncolarMensajeEscudosGratis();
            _videoshown = true;
            OnCerrar();
		}

		/// <summary>
		/// Bloquea o desbloquea las compras
		/// </summary>
		private void BloquearProductos(bool accion) {
			//Mostramos los productos disponibles desbloqueados
			NGUITools.SetActive(tbElementos.gameObject, true);

			//Recogemos los elementos de la lista
			List<GameObject> lChild = new List<GameObject>();

			foreach (Transform child in tbElementos.gameObject.transform) {
				lChild.Add(child.gameObject);
			}

         // Rows without a PaqueteEscudos component, such as free packages, are skipped by the null
         // check.
         if (lChild.Count >0)
         {
				lChild.ForEach(delegate(GameObject child) {
					if (child != null)
					{
						PaqueteEscudos paquete1 = child.GetComponent<PaqueteEscudos>();
						
						if (paquete1 != null)
						{
							paquete1.Bloquear(accion);
						}
					}
				});
         }

			//Mostramos los productos disponibles desbloqueados
			NGUITools.SetActive(tbElementos.gameObject, !accion);
			// With accion true the grid ends inactive and the spinner active; with false it is the
			// other way round.
			NGUITools.SetActive(SpinnerCompra, accion);
		}
	
		/// <summary>
		/// Se comunica un cierre de la interfaz
		/// </summary>
		private void OnCerrarForce() {
			// Closes at once, skipping the video offer in CerrarConVideo; used after the store
			// timeout.
			PurchaseManager.Instance.Cleanup();
			LimpiarFormulario();
			base.OnCerrar();
		}

		/// <summary>
		/// Close requests reaching OnCerrar go through the video offer before the panel actually
		/// closes.
		/// </summary>
		public override void OnCerrar() {
            CerrarConVideo();
        }

        #endregion

        /// <summary>
		/// Forzamos mostrar el mensaje de escudos gratis
		/// </summary>
		private void CerrarConVideo()
        {
            if (Config.ConfigActual.config.publicidadpagadores && DatosJugador.Jugador.sinpublicidad)
            {
                _videoshown = true;
            }

            if (!_videoshown)
            {
                // If the player accepts, the rewarded ad plays and OnFinalizarVideoAd decides how
                // to close. If not, _videoshown is set and OnCerrar runs again, which now closes
                // the panel.
                ColaMensajes.EncolarMensajeBasicoServerConfirmacion(Config.Localizacion.GetMensaje("mensaje_ver_video"), delegate (bool acept) {

                    if (acept)
                    {
                        _videoTimestamp = (long)(DateTime.UtcNow - (new DateTime(1970, 1, 1, 0, 0, 0))).TotalSeconds;
                        ShowOptions options = new ShowOptions();
                        options.resultCallback = OnFinalizarVideoAd;

                        PRINOTRAUnityAds.instance.ShowVideoRewardedAd(options);
                    }
                    else
                    {
                        _videoshown = true;
                        OnCerrar();
                    }
                });

                // The confirmation is queued, then the parent panel is given the next queued
                // message to show.
                Padre.MostrarMensaje(ColaMensajes.GetSiguienteError());
            }
            else {
                // Final close: the purchase service is cleaned up and the grid emptied before the
                // base panel closes.
                PurchaseManager.Instance.Cleanup();
                LimpiarFormulario();
                base.OnCerrar();
            }
        }



        public void EncolaMensajePropio() {
		if (Dinero) {
			ColaMensajes.EncolarMensajeTiendaDinero();
		}
		else {
			ColaMensajes.EncolarMensajeTiendaEscudos();
		}
	}

	public void ConfirmaMensaje(bool confirm) {
		if (confirm) {
			EncolaMensajePropio();
		}
	}

	/// <summary>
	/// Manejador del callback de los productos
	/// </summary>
	public void VerificarRecibo(ErrorRedBase error) {
	

		// Purchase result from PurchaseManager; the rows are unlocked only when a package purchase
		// was started through OnComprar.
		bool comprando = _paqueteAComprar == null ? false : true;
		
		if (comprando) {
			BloquearProductos(false);
		}
	
		// Code 3 is handled exactly like success.
		if (error.codigo == 3 || error.isOK) {
			NGUITools.SetActive(SpinnerCompra, false);
			ColaMensajes.EncolarMensajeConfirmacion(I18N.GetString("compra_exito_titulo"), I18N.GetString("compra_exito"), Dinero ? "aviso_cash" : "aviso_escudos", ConfirmaMensaje);
			
			DatosJugador.ActualizarRecursos();
            GA.API.Design.NewEvent("Comprar:" + (Dinero ? "CASH" : "ESCUDOS") + ":" + _paqueteAComprar.cantidad.ToString(), _paqueteAComprar.cantidad);


            if (_paqueteAComprar.especial != 0) {
				GA.API.Design.NewEvent ("CompraEspecial:" + (Dinero ? "CASH" : "ESCUDOS"));
				//Eliminamos el cooldown de la oferta cash
				DatosJugador.Jugador.recursos.ofertaespecial = 0L;
				DatosJugador.Jugador.recursos.tipoofertatienda = 0;
			}

			float precio = 0.0f;
			float precioOriginal = precio;
			// Revenue is reported in euro cents from the package price parsed with invariant
			// culture, scaled by valornetocalcularrevenue when that is positive. For example,
			// "4.99" with factor 0.7 gives 3.493, and 349.3 rounds to 349.
			if (float.TryParse(_paqueteAComprar.precio, NumberStyles.Any, CultureInfo.InvariantCulture, out precio)) {
				precioOriginal = precio;

				float kv = Config.ConfigActual.config.valornetocalcularrevenue;
				if (kv > 0.0f) {
					precioOriginal = precioOriginal * kv;
				}

			    GA.API.Business.NewEvent (_paqueteAComprar.product, "EUR", Mathf.RoundToInt(precioOriginal * 100.0f));
				GA_Queue.ForceSubmit();
		   }
		else {
				PRINOTRADebug.LogWarning("Precio invalido para el paquete !" +_paqueteAComprar.precio);
			}

			_paqueteAComprar = null;
			_productoAComprar = null;

            _videoshown = true;
            OnCerrar();
		}
		else {
			NGUITools.SetActive(SpinnerCompra, false);

            // On Kindle the error is shown only for code 2; on other platforms it is always shown.
            // The store message is then queued again.
            if (!BALF_Settings.Instance.IsKindle || error.codigo == 2)
            {
                ColaMensajes.EncolarMensajeBasico(error.titulo, error.mensaje);
            }
            EncolaMensajePropio();
			_paqueteAComprar = null;
			_productoAComprar = null;

            _videoshown = true;
            OnCerrar();
        }
	}
}
