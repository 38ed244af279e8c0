using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Globalization;
using GooglePlayGames.BasicApi;

/// <summary>
/// Purchase list used outside the panel system: paid packages only, its own message box, and on
/// close it broadcasts MensajeCerrar to Controlador.
/// </summary>
public class GUICompraStandalone: MonoBehaviour {
	#region Componentes
	///<summary>Tabla con los elementos a comprar</summary>
	public UIGrid tbElementos;

	///<summary>Prefabs con el paquete a visualizar</summary>
	public GameObject PrefabPaquete;

	///<summary>Prefabs con el paquete a visualizar</summary>
	public GameObject PrefabPaqueteGratis;

	///<summary>Elemento con el spinner de la compra</summary>
	public GameObject SpinnerCompra;

	///<summary>Controlador para enviar los mensajes al cerrar</summary>
	public GameObject Controlador;

	///<summary>Recurso que admisntrará los mensajes de cuenta inexistente</summary>
	public GUIMensajeBasicoStandalone MensajeStandalone;
	#endregion
	
	
	#region Propiedades
	///<summary>Mensaje de cierre</summary>
	public string MensajeCerrar;

	///<summary>Propiedad interna para indicar si son monedas o escudos</summary>
	public bool Dinero = false;
	#endregion
	
	
	#region Atributos
	///<summary>Catalogo de productos</summary>
	private PurchaseManager.Product[] _catalogoProductosInterno;

	///<summary>Product a comprar</summary>
	private string _productoAComprar;

	///<summary>Paquete a comprar</summary>
	private CambioPaquete _paqueteAComprar;

	///<summary>Indica si hay una compra en curso</summary>
	private bool _comprando = false;

	#endregion

	#region Internos
    /// <summary>
    /// Compared against a counter that grows by one per one-second wait, so it acts as seconds.
    /// </summary>
    public float StoreTimeout = 10.0f;
    private bool _firstLaunch = true;
    #endregion


    #region Metodos privados para mensaje
    /// <summary>
    /// Inicializa el contenido del mensaje
    /// </summary>
    private void MostrarMensaje(bool muestra) {
		// Both overloads use MensajeStandalone; the second also shows it before filling the
		// labels.
		NGUITools.SetActive(MensajeStandalone.gameObject, muestra);
	}

	/// <summary>
	/// Inicializa el contenido del mensaje
	/// </summary>
	private void MostrarMensaje(string titulo, string cuerpo) {
		MostrarMensaje(true);
		MensajeStandalone.Titulo.text = titulo;
		MensajeStandalone.Cuerpo.text = cuerpo;
	}
	
	/// <summary>
	/// Ocultar un mensaje
	/// </summary>
	private void OnAceptarMensaje() {
		MostrarMensaje(false);
	}
	#endregion




	#region Metodos Privados
	/// <summary>
	/// Puesta a cero del formulario
	/// </summary>
	private void OnConfigurar() {
        Debug.Log("Configurando ... ");
		// Without an account nothing is loaded and only a warning is logged.
		if(Config.Cuenta != null) {
			//Desactivamos el mensaje
			MostrarMensaje(false);
			// Clears any previous purchase so OnCerrar is not blocked.
			_comprando = false;
			_productoAComprar = null;
			_paqueteAComprar = null;

			bool descargado = false;

            if (!_firstLaunch)
            {
                //Primera vez que se lanza, no tiene que mirar si está descargado el catalogo
                _firstLaunch = false;

                //Descargamos el catalogo si ya está en memoria
                if (Dinero && Catalogo.Dinero != null)
                {
                    descargado = true;
                }
                else if (!Dinero && Catalogo.Escudos != null)
                {
                    descargado = true;
                }
            }

			//Descargamos del Server si aún no lo está.
			if(! descargado) {
                StartCoroutine(UtilidadesRedTienda.GetCatalogo(Dinero, GetCatalogo));

				NGUITools.SetActive(SpinnerCompra, true);
			}
			else {
				NGUITools.SetActive(SpinnerCompra, false);
				RellenarFormulario();
			}
		}
		else {
			Debug.LogWarning("TODO: Intento de comprar sin usuario ");
		}
	}
	#endregion





	#region Unity
	/// <summary>
	/// Inicializacion del objeto
	/// </summary>
	void Start() {
	}


	#endregion





	#region Descarga del Catalogo
	/// <summary>
	/// Recupera el Catalogo de IGS
	/// </summary>
	private void GetCatalogo(ErrorRedBase error, CambioPaquete[] status) {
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
			// On failure only the spinner is hidden; no message is shown and the grid stays as it
			// was.
			NGUITools.SetActive(SpinnerCompra, false);
		}
	}




	/// <summary>
	/// Actualiza la base de datos local y la añade a la externa
	/// </summary>
	private IEnumerator UpdateProductDatabase() {
		//Obtenemos el catálogo externo
		CambioPaquete[] cat = Dinero ? Catalogo.Dinero : Catalogo.Escudos;

		int timecounter = 0;
		while (!PurchaseManager.Instance.Ready) {
			yield return new WaitForSeconds(1);
			timecounter++;
			if(timecounter >= StoreTimeout)
			{
				Debug.LogWarning("Timeout while waiting for store !");
				// A timeout does not close here; the form is still drawn from whatever the
				// catalogue already holds.
				break;
	        }
		}
	
		if (PurchaseManager.Instance.Ready) {
			//Obtenemos la lista de productos disponibles
			List<string> listaidproductos = new List<string>();

			foreach (CambioPaquete paquete in cat) {
				if (paquete.escudosgratis == 0) {
					listaidproductos.Add(paquete.product);
				}
			}
			
			//Obtenemos los detalles de la tienda IGS
			_catalogoProductosInterno = PurchaseManager.Instance.GetProductList(listaidproductos.ToArray());
			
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
		CambioPaquete[] cat = Dinero ? Catalogo.Dinero : Catalogo.Escudos;

		foreach (CambioPaquete paquete in cat) {
			// Only paid packages whose product id matches get prices; free ones are never marked
			// available here.
			if (paquete.escudosgratis == 0 && paquete.product.CompareTo(producto.id) == 0) {
				paquete.moneda = producto.currency_code;
				paquete.centimos = producto.cents;
				paquete.precioDisplay = producto.price;
				paquete.noDisponible = false;
			}
		}
	}
	#endregion






	#region Metodos Privado: Pintado del Catálogo
	/// <summary>
	/// Limpieza del formulario
	/// </summary>
	private void LimpiarFormulario() {
		//Borramos los elementos de la lista para repintarla
		List<GameObject> lChild = new List<GameObject>();

		foreach (Transform child in tbElementos.gameObject.transform) {
			lChild.Add(child.gameObject);
		}
		lChild.ForEach(delegate(GameObject child) {
			// Destroy is deferred to the end of the frame, so the old children remain under the
			// grid until then.
			GameObject.Destroy(child.gameObject);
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
			if (paquete.noDisponible) {
				continue;
			}

			// Free packages are never drawn here.
			if (paquete.escudosgratis == 0) {
				//Añadimos el paquete de donaciones
				GameObject child = NGUITools.AddChild(tbElementos.gameObject, PrefabPaquete);
				NGUITools.SetLayer(child, 10);
				child.name = paquete.cantidad.ToString("D10");

				//Personalizamos el paquete
				PaqueteEscudos paquetescudos = child.GetComponent<PaqueteEscudos>();
				paquetescudos.Asignar(paquete);
				paquetescudos.Controlador = gameObject;
			}
		}
	
		//Reorganizamos la tabla
		tbElementos.repositionNow = true;
		BloquearProductos(false);
	}
	#endregion





	#region Métodos Públicos de Eventos UI: Comprar/Lista/Cerrar
	/// <summary>
	/// Se comunica una compra 
	/// </summary>
	public void OnComprar(CambioPaquete paquete) {
		AppsflyerStart.instance.SetPurchaseData(paquete.precio.ToString(), paquete.cantidad.ToString(), paquete.moneda);
		_comprando = true;
		_productoAComprar = paquete.product;
		_paqueteAComprar = paquete;
		
		// _comprando stays true until VerificarRecibo, so OnCerrar does nothing meanwhile.
		PurchaseManager.Instance.StartPurchase(paquete.id.ToString(), _productoAComprar, Dinero, VerificarRecibo);
		BloquearProductos(true);
	}

	/// <summary>
	/// Se comunica una compra 
	/// </summary>
	public void OnComprarGratis() {
		Debug.LogWarning("Compra gratis no soportada in-game!");
	}

	/// <summary>
	/// Bloquea o desbloquea las compras
	/// </summary>
	private void BloquearProductos(bool accion) {
		//Activamos la tabla para recorrer los productos
		NGUITools.SetActive(tbElementos.gameObject, true);

		List<GameObject> lChild = new List<GameObject>();

		foreach (Transform child in tbElementos.gameObject.transform) {
			lChild.Add(child.gameObject);
		}

		lChild.ForEach(
			delegate(GameObject child) {
				// Relies on every child having PaqueteEscudos, as RellenarFormulario already
				// assumes.
				child.GetComponent<PaqueteEscudos>().Bloquear(accion);
			}
			);

		//Mostramos los productos disponibles desbloqueados
		NGUITools.SetActive(tbElementos.gameObject, ! accion);
		NGUITools.SetActive(SpinnerCompra, accion);
	}
	
	/// <summary>
	/// Se comunica un cierre de la interfaz
	/// </summary>
	public void OnCerrar() {
		// Closing is ignored while a purchase is pending or the spinner shows, which also covers
		// catalogue loading.
		if (! _comprando) {
			// this stuff is closing screen ... if screen is uimanaged , it's enough
			if(! SpinnerCompra.activeSelf) {
				PurchaseManager.Instance.Cleanup();
				LimpiarFormulario();
				// DontRequireReceiver avoids an error when nothing handles MensajeCerrar.
				Controlador.BroadcastMessage(MensajeCerrar, SendMessageOptions.DontRequireReceiver);
			}
		}
	}

	#endregion




	#region Mensajes de Información
	public void EncolaMensajePropio() {
		Debug.LogWarning("TODO: EncolaMensajePropio()");
	}

	public void ConfirmaMensaje(bool confirm) {
		if (confirm) {
			EncolaMensajePropio();
		}
	}
	#endregion








	#region Notificaciones de Estado de Compras
	/// <summary>
	/// Manejador del callback de los productos
	/// </summary>
	public void VerificarRecibo(ErrorRedBase error) {
		BloquearProductos(false);

		// Code 3 is handled the same as a success.
		if (error.codigo == 3 || error.isOK) {
			NGUITools.SetActive(SpinnerCompra, false);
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

			// Same revenue formula: "4.99" with a factor of 0.7 gives 3.493, sent as 349 cents.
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
			// Reset before OnCerrar, which would otherwise return without closing.
			_comprando = false;

			OnCerrar();
		}
		else {
			NGUITools.SetActive(SpinnerCompra, false);
			// On failure the panel stays open with the error shown in MensajeStandalone.
			MostrarMensaje(error.titulo, error.mensaje);
			_paqueteAComprar = null;
			_productoAComprar = null;
			_comprando = false;
		}
	}
	#endregion
}
