/*
 * Runs the shop screen for item packs: it lists the packs the player can buy, shows one pack's
 * items with a power slider that sets price and stat boosts, dresses a preview character in the
 * pack, and handles the purchase. BeginState hides every panel and requests shop data; Update
 * waits until the player data has no requests pending, then builds the list, and later polls the
 * same flag to read the purchase result. Choosing a pack through OnDetalles stores it in
 * _packSeleccionado, which the cost, try-on, countdown and purchase code all read, and
 * MostrarPacks clears it again. Packs that run out of stock or time are removed from the shared
 * shop list and the list is rebuilt.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GUITiendaPacks : GUIEstadoBase
{
	public UITweener AnimacionVentana;

	public GameObject PrefabPacks;

	public GameObject PrefabItemsPack;

	public WidgetsSliderMejoraItem wSliderPotencia;

	public UIGrid ListadoPacks;

	public UIPanel PanelPotenciadoCompra;

	public UIGrid ListadoItemsPack;

	public GameObject btnBack;

	public UILabel lbSubtitulo;

	public GameObject btnComprar;

	public UILabel lbCoste;

	public UILabel lbCosteViejo;

	public UISprite spFondoListadoDetalle;

	public GameObject SpinnerEquipando;

	public GameObject TexturaJugador;

	public Camera CamaraJugador;

	public Character PersonajeVestible;

	public GameObject pnCompraRealizada;

	public GameObject PrefabEfectoPackObtenido;

	[HideInInspector]
	public EfectoPackObtenido EfectoPackCompradoActual;

	/// <summary>
	/// Pack whose details are open; null while the list is shown, which also stops the countdown in
	/// Update.
	/// </summary>
	private PackTienda _packSeleccionado;

	/// <summary>
	/// Time left for a time-limited selected pack, taken once in OnDetalles and counted down each
	/// frame in Update.
	/// </summary>
	private TimeSpan restante;

	/// <summary>
	/// Set once a purchase is sent; Update clears it when the player data stops resolving requests
	/// and then reads the result.
	/// </summary>
	private bool procesandoPeticion;

	/// <summary>
	/// True from BeginState until the shop data has loaded and the pack list is built.
	/// </summary>
	private bool cargandoDatos;

	/// <summary>
	/// Detail rows for the selected pack's items plus one final row for the Incremento entry;
	/// ActualizarValores recalculates each of them.
	/// </summary>
	private List<WidgetsDetallesItemPack> _itemsPackSeleccionado;

	/// <summary>
	/// Outfit string the preview character returns to on reset and before each try-on.
	/// </summary>
	private string strRopaOriginalPersonaje;

	/// <summary>
	/// Captures the character's outfit before any try-on, then requests shop data (and equipment if
	/// none is loaded) and hides the list, detail panel, back button and subtitle until Update sees
	/// the data ready.
	/// </summary>
	public override void BeginState()
	{
		base.BeginState();
		strRopaOriginalPersonaje = PersonajeVestible.GetConfigString();
		NGUITools.SetActive(SpinnerEquipando, false);
		NGUITools.SetActive(TexturaJugador, true);
		CamaraJugador.enabled = true;
		DatosJugador.ActualizarDatosTiendaPacks();
		if (DatosJugador.Jugador.equipamiento == null)
		{
			DatosJugador.ActualizarEquipamiento();
		}
		cargandoDatos = true;
		procesandoPeticion = false;
		NGUITools.SetActive(ListadoPacks.gameObject, false);
		NGUITools.SetActive(PanelPotenciadoCompra.gameObject, false);
		NGUITools.SetActive(btnBack.gameObject, false);
		NGUITools.SetActive(lbSubtitulo.gameObject, false);
		pnFullScreen.MostrarFondo("fondotienda");
		NGUITools.SetActive(pnCompraRealizada.gameObject, false);
	}

	/// <summary>
	/// Restores the captured outfit so a try-on does not carry over out of this screen.
	/// </summary>
	public override void EndState()
	{
		CamaraJugador.enabled = false;
		ResetearRopa();
		base.EndState();
	}

	public void OnCerrar()
	{
		// Hands control back to the main shop state; eventReceiver is cleared after Toggle so the
		// closing animation has no receiver to call.
		StateManager.Instance.currentState = "GUITienda";
		AnimacionVentana.Toggle();
		AnimacionVentana.eventReceiver = null;
	}

	/// <summary>
	/// Shows the purchase panel with a new effect for the bought pack. The effect loads every item
	/// image and then calls back by method name: TexturasCargadas starts the entry animation and
	/// AnimacionEntradaAcabada starts the loop, so renaming those methods breaks the chain.
	/// </summary>
	private void MostrarResultadoCompra()
	{
		NGUITools.SetActive(pnCompraRealizada.gameObject, true);
		List<ImagenCacheable> list = new List<ImagenCacheable>();
		foreach (Item objeto in _packSeleccionado.objetos)
		{
			list.Add(objeto.imagen);
		}
		// Only one effect exists at a time; the previous one is destroyed before a new one is
		// added.
		if (EfectoPackCompradoActual != null)
		{
			UnityEngine.Object.Destroy(EfectoPackCompradoActual.gameObject);
		}
		GameObject gameObject = NGUITools.AddChild(pnCompraRealizada.gameObject, PrefabEfectoPackObtenido);
		EfectoPackCompradoActual = gameObject.GetComponent<EfectoPackObtenido>();
		EfectoPackCompradoActual.receptorEventosFinAnimacion = base.gameObject;
		EfectoPackCompradoActual.receptorEventosTextura = base.gameObject;
		EfectoPackCompradoActual.llamarAlTerminarAnimacion = "AnimacionEntradaAcabada";
		EfectoPackCompradoActual.llamarAlTerminarTextura = "TexturasCargadas";
		EfectoPackCompradoActual.LoadTextures(Config.CDN, list.ToArray());
		// Re-reads the outfit now shown as the new baseline, so the ResetearRopa in MostrarPacks
		// keeps it instead of returning to the outfit captured in BeginState.
		strRopaOriginalPersonaje = PersonajeVestible.GetConfigString();
	}

	private void TexturasCargadas()
	{
		EfectoPackCompradoActual.PlayEntrada();
	}

	private void AnimacionEntradaAcabada()
	{
		EfectoPackCompradoActual.PlayBucle();
	}

	/// <summary>
	/// Called by the effect when the exit animation ends, after OnAceptarResultadoCompra has
	/// pointed its end callback here.
	/// </summary>
	private void AnimacionSalidaAcabada()
	{
		NGUITools.SetActive(pnCompraRealizada.gameObject, false);
	}

	/// <summary>
	/// Rebuilds the pack list from the shared shop data, restores the baseline outfit and drops the
	/// selection.
	/// </summary>
	private void MostrarPacks()
	{
		NGUITools.SetActive(ListadoPacks.gameObject, true);
		NGUITools.SetActive(PanelPotenciadoCompra.gameObject, false);
		NGUITools.SetActive(btnBack.gameObject, false);
		NGUITools.SetActive(lbSubtitulo.gameObject, true);
		// Children are gathered first and destroyed afterwards, since destroying while iterating
		// the transform would change it mid-loop; DestroyImmediate ensures Reposition below sees
		// only the new rows.
		List<GameObject> list = new List<GameObject>();
		foreach (Transform item in ListadoPacks.gameObject.transform)
		{
			list.Add(item.gameObject);
		}
		list.ForEach(delegate(GameObject child)
		{
			UnityEngine.Object.DestroyImmediate(child);
		});
		foreach (PackTienda pack in DatosJugador.Jugador.tienda.packs)
		{
			GameObject gameObject = NGUITools.AddChild(ListadoPacks.gameObject, PrefabPacks);
			WidgetsPackTienda component = gameObject.GetComponent<WidgetsPackTienda>();
			component.Asignar(pack);
			component.Controller = this;
		}
		ListadoPacks.Reposition();
		ResetearRopa();
		_packSeleccionado = null;
	}

	/// <summary>
	/// Builds one row per pack item plus a final Incremento row, sizes the background, resets the
	/// slider to zero so the cost starts at level 0, and starts the try-on.
	/// </summary>
	private void MostrarDetallesPack()
	{
		NGUITools.SetActive(ListadoPacks.gameObject, false);
		NGUITools.SetActive(PanelPotenciadoCompra.gameObject, true);
		NGUITools.SetActive(btnBack.gameObject, true);
		NGUITools.SetActive(lbSubtitulo.gameObject, false);
		List<GameObject> list = new List<GameObject>();
		foreach (Transform item in ListadoItemsPack.gameObject.transform)
		{
			list.Add(item.gameObject);
		}
		list.ForEach(delegate(GameObject child)
		{
			UnityEngine.Object.DestroyImmediate(child);
		});
		_itemsPackSeleccionado = new List<WidgetsDetallesItemPack>();
		Incremento inc = new Incremento();
		// Alternates true and false from row to row, starting at false for the first item.
		bool even = false;
		foreach (Item objeto in _packSeleccionado.objetos)
		{
			GameObject gameObject = NGUITools.AddChild(ListadoItemsPack.gameObject, PrefabItemsPack);
			WidgetsDetallesItemPack component = gameObject.GetComponent<WidgetsDetallesItemPack>();
			component.Asignar(objeto, even);
			even = !even;
			_itemsPackSeleccionado.Add(component);
		}
		GameObject gameObject2 = NGUITools.AddChild(ListadoItemsPack.gameObject, PrefabItemsPack);
		WidgetsDetallesItemPack component2 = gameObject2.GetComponent<WidgetsDetallesItemPack>();
		component2.Asignar(inc);
		_itemsPackSeleccionado.Add(component2);
		ListadoItemsPack.Reposition();
		// Background height grows by 45 per row, counting the extra row: a pack of 3 items gives
		// 90 + 45 * 4 = 270.
		float num = 90f + 45f * (_packSeleccionado.objetos.Count + 1);
		spFondoListadoDetalle.transform.localScale = new Vector3(spFondoListadoDetalle.transform.localScale.x, num, spFondoListadoDetalle.transform.localScale.z);
		wSliderPotencia.sldIncremento.sliderValue = 0f;
		ActualizarValores();
		StartCoroutine("RutinaProbarPack");
	}

	/// <summary>
	/// Dresses the preview with the baseline outfit and then each pack item in turn, waiting until
	/// the character is ready after every change so items are applied one at a time. The spinner
	/// covers the preview meanwhile; if the character is not ready at the start or no pack is
	/// selected, nothing happens.
	/// </summary>
	private IEnumerator RutinaProbarPack()
	{
		if (PersonajeVestible.IsCharacterReady && _packSeleccionado != null)
		{
			NGUITools.SetActive(SpinnerEquipando, true);
			NGUITools.SetActive(TexturaJugador, false);
			PersonajeVestible.ShowFromConfig(strRopaOriginalPersonaje);
			while (!PersonajeVestible.IsCharacterReady)
			{
				yield return new WaitForEndOfFrame();
			}
			foreach (Item objeto in _packSeleccionado.objetos)
			{
				PersonajeVestible.ShowItem(objeto);
				while (!PersonajeVestible.IsCharacterReady)
				{
					yield return new WaitForEndOfFrame();
				}
			}
			NGUITools.SetActive(SpinnerEquipando, false);
			NGUITools.SetActive(TexturaJugador, true);
		}
	}

	private void ResetearRopa()
	{
		PersonajeVestible.ShowFromConfig(strRopaOriginalPersonaje);
	}

	/// <summary>
	/// Slider callback: updates the slider widgets first, then recomputes cost and item values.
	/// </summary>
	public void SliderPotenciaChange()
	{
		wSliderPotencia.OnChange();
		ActualizarValores();
	}

	/// <summary>
	/// The buy button is shown only for a cost above zero; each row gets the slider level times the
	/// pack's incrementomejora, so level 3 with incrementomejora 5 passes 15.
	/// </summary>
	public void ActualizarValores()
	{
		int sliderValue = GetSliderValue();
		int costeSinDescuento;
		int coste = _packSeleccionado.GetCoste(sliderValue, out costeSinDescuento);
		NGUITools.SetActive(btnComprar, coste > 0);
		lbCoste.text = coste.ToString("N0");
		lbCosteViejo.text = costeSinDescuento.ToString("N0");
		foreach (WidgetsDetallesItemPack item in _itemsPackSeleccionado)
		{
			item.CalcularValores(sliderValue * _packSeleccionado.incrementomejora);
		}
	}

	/// <summary>
	/// Slider value halved and truncated toward zero, so 5 gives level 2 and 1 gives 0.
	/// </summary>
	public int GetSliderValue()
	{
		return (int)(wSliderPotencia.GetValue() / 2f);
	}

	/// <summary>
	/// Entry from a pack widget whose Controller is this screen: stores the pack and its remaining
	/// time before building the detail view.
	/// </summary>
	public void OnDetalles(PackTienda pack)
	{
		_packSeleccionado = pack;
		restante = pack.GetTiempoRestante();
		MostrarDetallesPack();
	}

	/// <summary>
	/// Asks for confirmation only when the player's shields cover the cost, otherwise queues the
	/// shield-purchase message; the answer arrives in OnRealmenteComprar.
	/// </summary>
	public void OnComprar()
	{
		int sliderValue = GetSliderValue();
		int coste = _packSeleccionado.GetCoste(sliderValue);
		if (coste <= DatosJugador.Jugador.recursos.escudos)
		{
			ColaMensajes.EncolarMensajeBasicoServerConfirmacion(Config.Localizacion.GetMensaje("confirmacion_comprapack"), OnRealmenteComprar);
		}
		else
		{
			ColaMensajes.EncolarMensajeCompraEscudos();
		}
	}

	/// <summary>
	/// Sends the purchase at the slider's current level; Update reads the result once
	/// procesandoPeticion is set.
	/// </summary>
	public void OnRealmenteComprar(bool aceptar)
	{
		if (aceptar)
		{
			int sliderValue = GetSliderValue();
			DatosJugador.ComprarPack(_packSeleccionado, sliderValue);
			procesandoPeticion = true;
		}
	}

	public override void Update()
	{
		base.Update();
		// Shop data counts as ready once the player data reports no pending requests; the list is
		// built only then.
		if (cargandoDatos && !DatosJugador.ObtenerDatosJugador().ResolviendoPeticiones)
		{
			cargandoDatos = false;
			MostrarPacks();
		}
		if (procesandoPeticion && !DatosJugador.ObtenerDatosJugador().ResolviendoPeticiones)
		{
			procesandoPeticion = false;
			// On success the cost at the current level is reported to analytics and the result
			// effect shown; a stock-limited pack then loses one unit, or at its last unit is
			// removed without the expiry message.
			if (DatosJugador.ObtenerDatosJugador().exitoCompraPack == DatosJugador.ResultadosCompraPack.Exito)
			{
				int sliderValue = GetSliderValue();
				GA.API.Design.NewEvent("EscudosGastados:CompraPack", (float)_packSeleccionado.GetCoste(sliderValue));
				MostrarResultadoCompra();
				if (_packSeleccionado.IsEdicionLimitadaStock())
				{
					if (_packSeleccionado.stock > 1)
					{
						_packSeleccionado.stock--;
					}
					else
					{
						Caducado(_packSeleccionado, false);
					}
				}
				MostrarPacks();
			}
			if (DatosJugador.ObtenerDatosJugador().exitoCompraPack == DatosJugador.ResultadosCompraPack.Caducado)
			{
				Caducado(_packSeleccionado);
			}
		}
		// Counts down a selected time-limited pack with the frame time in ticks (one tick is 100
		// ns, so a 0.02 s frame subtracts 200000 ticks); at zero the pack is treated as expired.
		if (_packSeleccionado != null && _packSeleccionado.IsEdicionLimitadaTiempo())
		{
			restante -= new TimeSpan((long)(Time.deltaTime * 10000000f));
			if (restante <= TimeSpan.Zero)
			{
				Caducado(_packSeleccionado);
			}
		}
	}

	public override void OnEscape()
	{
		OnCerrar();
	}

	/// <summary>
	/// Points the effect's end callback at AnimacionSalidaAcabada before playing the exit, so the
	/// panel hides when the exit animation ends.
	/// </summary>
	public void OnAceptarResultadoCompra()
	{
		EfectoPackCompradoActual.llamarAlTerminarAnimacion = "AnimacionSalidaAcabada";
		EfectoPackCompradoActual.PlaySalida();
	}

	/// <summary>
	/// Expiry with the message shown.
	/// </summary>
	public void Caducado(PackTienda pack)
	{
		Caducado(pack, true);
	}

	/// <summary>
	/// Removes the pack from the shared shop list and rebuilds the list, which also clears the
	/// selection; the message is queued only when requested and a pack is selected.
	/// </summary>
	public void Caducado(PackTienda pack, bool showMessage)
	{
		DatosJugador.Jugador.tienda.packs.Remove(pack);
		if (showMessage && _packSeleccionado != null)
		{
			ColaMensajes.EncolarMensajeBasicoServer(Config.Localizacion.GetMensaje("tienda_setcomprarpack_2"));
		}
		MostrarPacks();
	}
}
