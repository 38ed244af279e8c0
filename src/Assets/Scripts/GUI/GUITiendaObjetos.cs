/*
 * Item shop screen, listing one equipment slot at a time and letting the player try items on the
 * character model. BeginState saves the current outfit, requests shop data and raises
 * cargandoDatos. Update waits for those requests and for any on-screen message, dresses the model
 * from the team, saves that outfit as the baseline, and then picks a section through
 * RedireccionExtra. MostrarItemsTienda rebuilds the sorted list for filtroActual. Selecting an
 * item restarts the try-on coroutine. A purchase goes through a balance check and a confirmation,
 * then raises cargandoDatos again so Update reloads. EndState puts the saved outfit back.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GUITiendaObjetos: GUIEstadoBase {

	public UITweener AnimacionVentana;

	public UITable ListadoItems;
	public UIDraggablePanel PanelItems;

	public GameObject PrefabItems;
	public GameObject PrefabItemsLimitados;
	
	public UILabel lbNombreObjetoActual;
	public GameObject Incremento1;
	public UILabel lbIncremento1;
	public UISprite spIncremento1;
	public GameObject Incremento2;
	public UILabel lbIncremento2;
	public UISprite spIncremento2;
	public GameObject Incremento3;
	public UILabel lbIncremento3;
	public UISprite spIncremento3;
	
	public Character PersonajeVestible;
	
	public UILabel lbSinElementos;
	
	public GameObject SpinnerEquipando;
	public GameObject TexturaJugador;
	public Camera CamaraJugador;

	private ControlesJugador _controlesJugador;
	
	public UICheckbox btnCamiseta;
	public UICheckbox btnPantalon;
	public UICheckbox btnMedias;
	public UICheckbox btnBotas;
	public UICheckbox btnAmuleto;
	public UICheckbox btnBalon;
	
	/// <summary>
	/// Slot whose catalog is listed. The section buttons change it, and so does a redirect read in
	/// RedireccionExtra.
	/// </summary>
	private EInventarioSlot filtroActual = EInventarioSlot.Camiseta;
	
	System.TimeSpan restante;
	/// <summary>
	/// Raised by BeginState and after a confirmed purchase. Update clears it and runs the reload
	/// once per raise.
	/// </summary>
	private bool cargandoDatos;
	
	/// <summary>
	/// Outfit config used as the baseline. It is captured in BeginState, replaced after each reload
	/// in Update, and reapplied before every try-on, when the selection is cleared, and in
	/// EndState.
	/// </summary>
	private string strRopaOriginalPersonaje;
	
	/// <summary>
	/// Does nothing while the model is still loading, when nothing is selected, or for an amulet.
	/// Otherwise it shows a spinner in place of the player texture and restores the baseline outfit
	/// first, so only one tried item is worn at once. It waits until the model is ready, applies
	/// the item, and waits again before showing the texture.
	/// </summary>
	private IEnumerator RutinaProbarItem()
	{
		if (PersonajeVestible.IsCharacterReady && _probando != null && _probando.objetoMostrado.GetCategoria() != EInventarioSlot.Amuleto)
		{
			NGUITools.SetActive(SpinnerEquipando, true);
			NGUITools.SetActive(TexturaJugador, false);
			
			PersonajeVestible.ShowFromConfig(strRopaOriginalPersonaje);
			while (!PersonajeVestible.IsCharacterReady) yield return new WaitForEndOfFrame();
			
			PersonajeVestible.ShowItem(_probando.objetoMostrado);
			while (!PersonajeVestible.IsCharacterReady) yield return new WaitForEndOfFrame();

			NGUITools.SetActive(SpinnerEquipando, false);
			NGUITools.SetActive(TexturaJugador, true);
		}
	}
	
	private ObjetoComprableTienda _probando;
	private ObjetoComprableTienda probandoActual 
	{
		get { return _probando; }
		set
		{
			// The previous row is unhighlighted only when the selection changes, so assigning the
			// same row again keeps its highlight.
			if (_probando != null && _probando != value)
				_probando.Resaltar(false);
			
			_probando = value;
			
			if (value != null)
			{
				// The coroutine is stopped before it restarts, so only one try-on runs at a time.
				// The string form is used because StopCoroutine by name only stops coroutines that
				// were started by name.
				StopCoroutine("RutinaProbarItem");
				StartCoroutine("RutinaProbarItem");
			}
			else
				PersonajeVestible.ShowFromConfig(strRopaOriginalPersonaje);
		}
		
	}
	/// <summary>
	/// Tracks personalised limited-edition items shown. It is reset in BeginState, so the
	/// "Mostrada" event fires only for the first such item listed after each entry.
	/// </summary>
	private Item _itemPersoMostrado = null;
	
	public override void Start()
	{
		base.Start();
		// Camera zoom control for the section handlers, taken from the character's own object.
		_controlesJugador = PersonajeVestible.GetComponent<ControlesJugador>();
	}
	
    // Prepara lo necesario para mostrarse
	public override void BeginState() 
	{
		base.BeginState();
		
		CamaraJugador.enabled = true;
		
        // Captured before any reload so EndState can still restore the outfit if the reload in
        // Update never completes.
        strRopaOriginalPersonaje = PersonajeVestible.GetConfigString();
		
		NGUITools.SetActive(SpinnerEquipando, false);
		NGUITools.SetActive(TexturaJugador, true);

		DatosJugador.ActualizarDatosTiendaObjetos();
        if (DatosJugador.Jugador.equipo == null)
            DatosJugador.ActualizarEquipo();

		cargandoDatos = true;
		
		_itemPersoMostrado = null;

		pnFullScreen.MostrarFondo("fondotienda");
	}
	
	// Finaliza el estado, por lo que hay que limpiar y quitar lo que no se necesite
	// para la prox ventana
	public override void EndState()
	{
        PersonajeVestible.ShowFromConfig(strRopaOriginalPersonaje);
	
		CamaraJugador.enabled = false;
		
		
		base.EndState();
	}
	
	public void OnCerrar()
	{
		StateManager.Instance.currentState = "GUITienda";
		AnimacionVentana.Toggle();
		AnimacionVentana.eventReceiver = null;
	}
	
	private void RedireccionExtra(string redir)
	{
		
        // Acts only while this component is enabled and its object is active in the hierarchy.
        if (base.enabled && base.gameObject.activeInHierarchy && base.gameObject.activeSelf)
        {
            if (PlayerPrefs.HasKey("redireccion_extra"))
            {
                string seccion = PlayerPrefs.GetString("redireccion_extra");

                // Por si acaso hay algun error con la conversion:
                try
                {
                    // The parse ignores case. If the stored text does not parse, filtroActual
                    // keeps its previous slot and that section is shown instead.
                    filtroActual = (EInventarioSlot)System.Enum.Parse(typeof(EInventarioSlot),seccion,true);
                }
                catch(System.Exception ex)
                {
                    Debug.LogWarning("RedireccionExtra: " + ex.Message);
                }

                // Deleting the key makes the redirect apply once.
                PlayerPrefs.DeleteKey("redireccion_extra");
                OnSeccion(filtroActual);
            }
            else
            {
                // Mostrar items tienda:
                MostrarItemsTienda();
            }
        }
	}
	
	public override void Update()
	{
		base.Update();
		
		// Waiting for no message on screen lets a purchase confirmation or error be dismissed
		// before the list is redrawn. The flag is cleared first, so this block runs once.
		if (cargandoDatos && !DatosJugador.ObtenerDatosJugador().ResolviendoPeticiones && !pnFullScreen.IsMostrandoMensaje()) 
		{
			cargandoDatos = false;
			PersonajeVestible.ShowFromEquipo(DatosJugador.Jugador.equipo);
            // Saving the outfit again after dressing from the team makes a just-bought item part
            // of the baseline that try-ons revert to.
            strRopaOriginalPersonaje = PersonajeVestible.GetConfigString();
			RedireccionExtra(null);
		}
	
	}
	
	/// <summary>
	/// Compara items para la ordenación de la presentación en pantalla
	/// se ordenan los items para que el primero en salir sea en orden:
	/// 1) Items con ofertas recibidas
	/// 2) Items con oferta estática de edición limitada
	/// 3) Items ordenados por coste en sí mismo.
	/// </summary>
	/// <returns>Resultado de la comparación.</returns>
	/// <param name="a">Primer item.</param>
	/// <param name="b">Segundo item.</param>
	public int ComparaItems(Item a, Item b)
	{
		// Every step compares b with a, so the order is descending. For example, two plain items
		// costing 50 and 20 shields list the 50 first, and price decides only when the shield
		// costs are equal.
		if (a.personalizado != b.personalizado)
			return b.personalizado.CompareTo(a.personalizado);
		
		if (a.IsEdicionLimitada() != b.IsEdicionLimitada())
		{
			// The limited-edition flags are mapped to 0 and 1 so that a limited item compares
			// greater and sorts first.
			int limitadaA = (a.IsEdicionLimitada() ? 1 : 0);
			int limitadaB = (b.IsEdicionLimitada() ? 1 : 0);
			return (limitadaB).CompareTo(limitadaA);
		}
		
		if (a.costeEscudos != b.costeEscudos)
			return b.costeEscudos.CompareTo(a.costeEscudos);

		return b.precio.CompareTo(a.precio);
	}
	
	public void MostrarItemsTienda()
	{
		// Catálogo de la categoría aún no pedido: se pide y se muestra al llegar
		if (DatosJugador.GetStoreCatalogForCategory(filtroActual) == null)
		{
			// The callback re-enters this method only if the request succeeded, and the early
			// return leaves the current list untouched until then.
			DatosJugador.ActualizarDatosTiendaObjetos(filtroActual, 0, (ok) => { if (ok) MostrarItemsTienda(); });
			return;
		}
		// Any try-on still running is cancelled and the spinner reset, because the rows it refers
		// to are about to be destroyed.
		StopCoroutine("RutinaProbarItem");
		NGUITools.SetActive(SpinnerEquipando, false);
		NGUITools.SetActive(TexturaJugador, true);
		
		PanelItems.ResetPosition();
		// destruir items actuales
		// Lo hago asi porque el addChild lo añade con un retraso, cuidado como estéis usando esto!
		// porque probablemente tenga que retocarlo en algún momento cuando falle ...
		List<GameObject> children = new List<GameObject>();
        foreach( Transform child in ListadoItems.gameObject.transform)
            children.Add(child.gameObject);
		
		// Children are gathered into a list first, then destroyed, so the transform is not changed
		// while the foreach walks it.
		children.ForEach( delegate(GameObject child) { DestroyImmediate(child); });
		
		
		ListadoItems.repositionNow = true;
		
		bool itemsal = false;

		// The catalog values are copied into a new list, so filtering and sorting leave the stored
		// catalog unchanged.
		List<Item> misItems = new List<Item>(DatosJugador.GetStoreCatalogForCategory(filtroActual) != null ? DatosJugador.GetStoreCatalogForCategory(filtroActual).Values : new List<Item>());
		
		List<Item> items = misItems.FindAll( delegate(Item x) { return x.GetCategoria() == this.filtroActual; } );
		
		// ordenarlos
		items.Sort(ComparaItems);
		
		foreach (Item dato in items)
		{
			if (dato.GetCategoria() != filtroActual)
				continue;
			
			GameObject itemPref = null;
			// Limited-edition items use their own prefab, and only they are checked for a
			// personalised offer.
			if (dato.IsEdicionLimitada())
			{
				if (dato.IsPersonalizado())
				{
					if (_itemPersoMostrado == null)
					{
						// Mensaje de oferta personalizada mostrada, el coste
						// ha de ir de valor para la tracción:
						_itemPersoMostrado = dato;
                        GA.API.Design.NewEvent("OfertaPersonalizada:Mostrada", _itemPersoMostrado.costeEscudos);
					}
					else
						_itemPersoMostrado = dato;
				}
				
		        itemPref = NGUITools.AddChild(ListadoItems.gameObject, PrefabItemsLimitados);
			}
			else
		        itemPref = NGUITools.AddChild(ListadoItems.gameObject, PrefabItems);

			// Each row is named after the object id and given this screen as its controller before
			// being filled with the item data.
			itemPref.name = dato.idobjeto.ToString();
			ObjetoComprableTienda objC = itemPref.GetComponent<ObjetoComprableTienda>();
			objC.Controlador = this;
			objC.ActualizarComponenteSlot(dato);
			itemsal = true;
		}
		
		
		
		ListadoItems.repositionNow = true;
		// Clearing the selection also restores the baseline outfit through the property setter.
		probandoActual = null;
		
		// Requires the team to have an item in the current slot, because its name is read directly
		// and shown upper-cased.
		Item ahoraEquip = DatosJugador.Jugador.equipo.GetItemSlot(filtroActual);


		lbNombreObjetoActual.text = ahoraEquip.nombre.ToUpper();
		

		NGUITools.SetActive(Incremento1, false);
		NGUITools.SetActive(Incremento2, false);
		NGUITools.SetActive(Incremento3, false);

		NGUITools.SetActive(lbSinElementos.gameObject, !itemsal);
		if (!itemsal)
		{
			// The localisation key is built from the slot name, giving "tienda_sinelementos_"
			// followed by the enum name.
			lbSinElementos.text = I18N.GetString("tienda_sinelementos_" + filtroActual.ToString());
		}
	}

	
	public void ComprarItem(Item aComprar)
	{
		// Both balances must cover the cost, and an equal amount is enough, so a 30-shield item is
		// allowed with exactly 30 shields.
		if (aComprar.costeCreditos <= DatosJugador.Jugador.recursos.creditos && aComprar.costeEscudos <= DatosJugador.Jugador.recursos.escudos)
		{
			comprando = aComprar;
			ErrorRedBase msg = Config.Localizacion.GetMensaje("tienda_confirmacioncompra");
			try
			{
				// Null texts become empty so string.Format gets a valid pattern. A malformed
				// pattern is only logged, and any text not yet formatted is shown as it is.
				if (msg.titulo == null)
					msg.titulo = string.Empty;
				if (msg.mensaje == null)
					msg.mensaje = string.Empty;
					
				msg.titulo = string.Format(msg.titulo, comprando.nombre);
				msg.mensaje = string.Format(msg.mensaje, comprando.nombre);
			}
			catch(System.Exception ex)
			{
				PRINOTRADebug.LogWarning ("GUITiendaObjectos:ComprarItem " + ex.Message);
			}
			// Set outside the try, so the item image appears even if formatting failed.
			msg.imagen = comprando.imagen;
			
			ColaMensajes.EncolarMensajeBasicoServerConfirmacion(msg, ComprarItemConfirmado);
		}
		
		else
		{
			// Informar al usuario que no tiene saldo:
			ErrorRedBase msg = aComprar.costeEscudos > 0 ? Config.Localizacion.GetMensaje("tienda_setcomprarobjeto_4") :
				Config.Localizacion.GetMensaje("tienda_setcomprarobjeto_5");
			ColaMensajes.EncolarMensajeBasicoServer(msg);
		}
	}
	
	private static System.Action<UnityEngine.GameObject> ahs;
	
	/// <summary>
	/// Holds the item between ComprarItem and the confirmation callback.
	/// </summary>
	private Item comprando = null;
	
	public void ComprarItemConfirmado(bool aceptar)
	{
		if (!aceptar)
			return;
		
		DatosJugador.ComprarObjetoTienda(comprando);
		// The purchase is followed by a reload in Update once its request resolves.
		cargandoDatos = true;
	}
	
	public void ProbarItem(ObjetoComprableTienda obj)
	{
		probandoActual = obj;
	}

	/// <summary>
	/// Ignores its argument and rebuilds the whole current section.
	/// </summary>
	public void Caducado(Item obj)
	{
		MostrarItemsTienda();
	}
	
	/// <summary>
	/// Each section handler zooms the camera onto its slot, sets the filter, and rebuilds the list.
	/// </summary>
	public void OnCamisetas()
	{
		_controlesJugador.CambiarZoom(EPosicionesCamaraJugador.Camiseta, false);
		
    	filtroActual = EInventarioSlot.Camiseta;
    	MostrarItemsTienda();
	}

	public void OnPantalones()
	{
		_controlesJugador.CambiarZoom(EPosicionesCamaraJugador.Pantalon, false);
		
	    filtroActual = EInventarioSlot.Pantalon;
	    MostrarItemsTienda();
	} 

	public void OnMedias()
	{
		_controlesJugador.CambiarZoom(EPosicionesCamaraJugador.Medias, false);
		
	    filtroActual = EInventarioSlot.Medias;
	    MostrarItemsTienda();
	} 
	
	public void OnBotas()
	{
		_controlesJugador.CambiarZoom(EPosicionesCamaraJugador.Botas, false);
		
	    filtroActual = EInventarioSlot.Botas;
	    MostrarItemsTienda();
	} 

	public void OnAmuletos()
	{
		_controlesJugador.CambiarZoom(EPosicionesCamaraJugador.Amuleto, false);
		
	    filtroActual = EInventarioSlot.Amuleto;
	    MostrarItemsTienda();
	}

	public void OnBalones()
	{
			_controlesJugador.CambiarZoom(EPosicionesCamaraJugador.Balon, false);

	    filtroActual = EInventarioSlot.Balon;
	    MostrarItemsTienda();
	} 
	
	private void OnSeccion(EInventarioSlot slot)
	{
        switch(slot)
        {
        case EInventarioSlot.Camiseta:
            // Each case ticks its toggle, so the buttons match a section chosen by redirect rather
            // than by a tap.
            btnCamiseta.isChecked = true;
            OnCamisetas();
            break;
        case EInventarioSlot.Pantalon:
            btnPantalon.isChecked = true;
            OnPantalones();
            break;
        case EInventarioSlot.Medias:
            btnMedias.isChecked = true;
            OnMedias();
            break;
        case EInventarioSlot.Botas:
            btnBotas.isChecked = true;
            OnBotas();
            break;
        case EInventarioSlot.Amuleto:
            btnAmuleto.isChecked = true;
            OnAmuletos();
            break;
        case EInventarioSlot.Balon:
            btnBalon.isChecked = true;
            OnBalones();
            break;
        }
	}
}
