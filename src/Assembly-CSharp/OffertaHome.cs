/*
 * Lists store packs on the home screen and handles choosing, buying and showing a bought pack.
 * GotoPacks refreshes store, team and equipment data, waits for those requests, then clears or
 * rebuilds the grid depending on StorePacksViewController.packComprado. Rebuilds are deferred to
 * the next Update through a flag. Picking the same pack twice starts a purchase. A confirmed,
 * successful purchase equips the items on the character, saves them and plays the pack-bought
 * effect, whose callbacks arrive by method name.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class OffertaHome : MonoBehaviour 
{	
	public GUIPacksStore Controller;
	public GameObject PackItemPrefab;
	public UIGrid PackItemGrid;
	public UIDraggablePanel DraggablePanel;
	/// <summary>
	/// Lets only one purchase request run at a time; BuyPack calls made while one is pending are
	/// dropped, and their callback never runs.
	/// </summary>
	bool doingRequest = false;
	
	/// <summary>
	/// Set by Refresh and cleared by Update, so several Refresh calls in one frame lead to a single
	/// rebuild.
	/// </summary>
	bool _refreshRequested = false;
	
	//Player data
	Character _playerCharacter;
	ControlesJugador _playerControls;
	/// <summary>
	/// The last pack chosen; the purchase, equip and result-screen steps all read it.
	/// </summary>
	PackTienda _selectedPack;
	/// <summary>
	/// Equipment that RestorePlayerEquipment shows again after pack items have been tried on.
	/// </summary>
	Equipo _playerEquipment;
	
	public GameObject PanelPackBought;
	public GameObject PrefabPackBought;
	public GameObject padreObj;
	
	[HideInInspector]
	public EfectoPackObtenido CurrentPackBought;
	
	// Use this for initialization
	void Start () 
	{
		_playerCharacter = FindObjectOfType<Character> ();
		StartCoroutine (GotoPacks ());
	}

	IEnumerator GotoPacks()
	{
		DatosJugador.ActualizarDatosTiendaPacks();
		
		
		// Team and equipment are fetched only when missing, while the store packs are always
		// refreshed.
		if (DatosJugador.Jugador.equipo == null)
			DatosJugador.ActualizarEquipo ();

		if (DatosJugador.Jugador.equipamiento == null)
			DatosJugador.ActualizarEquipamiento ();
		
		// Waits one frame at a time until DatosJugador has no pending requests, so the grid is
		// built from fresh data.
		while(DatosJugador.ObtenerDatosJugador().ResolviendoPeticiones)
			yield return new WaitForEndOfFrame();

		// Calls the handlers directly, without toggling the component: a bought pack clears the
		// grid, otherwise a rebuild is requested.
		if (StorePacksViewController.packComprado) {
			OnDisable ();
		} else {
			OnEnable ();
		}
	}
	
	void OnEnable () 
	{
		if (StorePacksViewController.packComprado)
			return;
		
		// Captures the current team so it can be restored after previewing.
		_playerEquipment = DatosJugador.Jugador.equipo;
		Refresh ();
	}
	
	void OnDisable()
	{
		// Guards against an unassigned grid; RefreshItems assumes one is set.
		if (PackItemGrid != null) {
			foreach (Transform childTransform in PackItemGrid.transform) {
				//Destruye el GameObject al que pertenece el transform.
				Destroy (childTransform.gameObject);
			}
		}
	}
	
	public void Refresh()
	{
		_refreshRequested = true;
	}
	
	// Update is called once per frame
	void Update () 
	{
		if (_refreshRequested) {
			_refreshRequested = false;
			RefreshItems ();
		}
	}
	
	private void RefreshItems()
	{
		if (StorePacksViewController.packComprado)
			return;
		
		// Unity defers Destroy until the end of the frame, which lets the loop remove the children
		// it is walking through.
		foreach (Transform childTransform in PackItemGrid.transform) {
			//Destruye el GameObject al que pertenece el transform.
			Destroy (childTransform.gameObject);
		}
		
		//Create a ITEM for each pack in the list
		int index = 0;
		foreach (PackTienda pack in DatosJugador.Jugador.tienda.packs) {
			GameObject item = NGUITools.AddChild (PackItemGrid.gameObject, PackItemPrefab);
			// Pre-increments before formatting, giving Pack_001, Pack_002 and so on; D3 pads to
			// three digits and does not cut longer numbers.
			item.name = "Pack_" + (++index).ToString ("D3");
			
			var itemView = item.GetComponent<StorePackView> ();
			// Items built without a StorePackView are added to the grid but get no pack data.
			if (itemView != null) {
				itemView.Configure (pack,gameObject,DraggablePanel);			
			}
		}
		
		// Asks the grid to lay out the new children.
		PackItemGrid.repositionNow = true;
		
	}
	
	void OnBuyPack(PackTienda pack)
	{
		if(pack != null)					
		{
			_selectedPack = pack;
			
			// Compares the pack's cost at index 0 with the shield balance: a cost of 50 with 50
			// shields asks for confirmation, while 49 shields queues the shield-purchase message.
			int coste = _selectedPack.GetCoste(0);
			if(coste <= DatosJugador.Jugador.recursos.escudos)
				ColaMensajes.EncolarMensajeBasicoServerConfirmacion( Config.Localizacion.GetMensaje("confirmacion_comprapack"), OnBuyPackConfirm);		
			else
				ColaMensajes.EncolarMensajeCompraEscudos();
		}
	}
	
	void OnBuyPackConfirm(bool confirm)
	{
		if(confirm)
		{				
			// The items are equipped only when the server reports success.
			BuyPack(_selectedPack, delegate(bool ok) {					
					if(ok)
						PlayerEquipPack();				
			});
		}
	}
	
	void PlayerEquipPack()
	{
	
		StartCoroutine(PlayerEquipPackRoutine());
		
	}
	
	IEnumerator PlayerEquipPackRoutine()
	{
		// Waits for the character before and after showing items, so the save runs only once the
		// new items are fully loaded.
		while(!_playerCharacter.IsReadyAndTexturesLoaded)
			yield return null;
		
		foreach(Item i in _selectedPack.objetos)
			_playerCharacter.ShowItem(i);
		
		while(!_playerCharacter.IsReadyAndTexturesLoaded)
			yield return null;
		
		// Points the saved equipment at the team after purchase, so a later restore keeps the
		// bought items.
		_playerEquipment = DatosJugador.Jugador.equipo;
		_playerCharacter.SaveConfig();
		
		ShowPackBoughtScreen();
	}
	
	void ShowPackBoughtScreen()
	{
		PanelPackBought.gameObject.SetActive(true);
		
		List<ImagenCacheable> imagenes = new List<ImagenCacheable> ();
		foreach(Item i in _selectedPack.objetos)
		{
			imagenes.Add(i.imagen);	
		}	
		
		// Any earlier pack effect is removed so only one is shown.
		if(CurrentPackBought != null)
		{
			Destroy(CurrentPackBought.gameObject);
		}	
		
		GameObject go = NGUITools.AddChild(padreObj, PrefabPackBought);
		CurrentPackBought = go.GetComponent<EfectoPackObtenido>();
		CurrentPackBought.receptorEventosFinAnimacion = gameObject;
		CurrentPackBought.receptorEventosTextura = gameObject;
		
		// These names must match methods on this object, PackAnimationFinished and
		// PackTexturesLoaded, since the effect calls them by name.
		CurrentPackBought.llamarAlTerminarAnimacion = "PackAnimationFinished";
		CurrentPackBought.llamarAlTerminarTextura = "PackTexturesLoaded";
		CurrentPackBought.LoadTextures(Config.CDN,imagenes.ToArray());
		
		padreObj.layer = 13;
		// Passing true also reaches inactive children, so the whole subtree moves to the same
		// layer as its parent.
		foreach (Transform transformHijo in padreObj.GetComponentsInChildren<Transform> (true))
			transformHijo.gameObject.layer = 13;
	}
	
	void PackTexturesLoaded()
	{
		// Once the textures are loaded the entrance animation plays, and when it ends
		// PackAnimationFinished switches to the loop.
		CurrentPackBought.PlayEntrada();
	}
	
	void PackAnimationFinished()
	{
		CurrentPackBought.PlayBucle();
	}
	
	void OnPackResultClose()
	{
		PanelPackBought.gameObject.SetActive(false);
		ColaMensajes.EncolarMensajeHabilidades();
		// Deactivating this object triggers OnDisable, which clears the grid.
		gameObject.SetActive(false);
	}
	
	void OnPackSelected(PackTienda pack)
	{
		// The first pick only remembers the pack, and picking the same one again opens the
		// purchase; a null pick with nothing selected reaches OnBuyPack, which ignores it.
		if(_selectedPack == pack)
		{
			OnBuyPack(pack);			
			return;
		}
		
		if(pack != null)			
		{
			_selectedPack = pack;
		}	
		
	}
	
	/// <summary>
	/// Saves the current team first if none is stored, then shows the selected pack's items on the
	/// character once it is ready.
	/// </summary>
	IEnumerator TryPack()
	{	
		if (_playerEquipment == null)
			_playerEquipment = DatosJugador.Jugador.equipo;

		//Wait to render loaded
		while(!_playerCharacter.IsReadyAndTexturesLoaded)
			yield return new WaitForEndOfFrame();
		
		//Show the pack items
		if(_selectedPack != null)
		{
			foreach(Item i in _selectedPack.objetos)
				_playerCharacter.ShowItem(i);
		}
		
		//Wait to render loaded again
		while(!_playerCharacter.IsReadyAndTexturesLoaded)
			yield return new WaitForEndOfFrame();
			
	}
	
	public void RestorePlayerEquipment()
	{
		// Does nothing unless both the character and the saved equipment exist.
		if(_playerCharacter != null && _playerEquipment != null)
			_playerCharacter.ShowFromEquipo(_playerEquipment);
	}
	
	public void BuyPack(PackTienda pack, DatosJugador.JugadorCallback callback)
	{		
		if(!doingRequest)
		{
			doingRequest = true;
			DatosJugador.ComprarPack (pack, 0, delegate(bool requestOK) {
				// Cleared before anything else so the callback can start a new purchase.
				doingRequest = false;
				if(requestOK)
				{
					
					Equipo nuevoEquipo = DatosJugador.Jugador.equipo;
					// On success the equipped state follows the new team, the pack leaves the
					// store list so the next rebuild drops it, and the shields spent are recorded
					// as a design event.
					DatosJugador.Jugador.equipamiento.ActualizarEquipados(nuevoEquipo);						
					
					DatosJugador.Jugador.tienda.packs.Remove(pack);
					
					GA.API.Design.NewEvent("EscudosGastados:CompraPack", (float)pack.GetCoste(0));				
				}
				
				// Runs on both success and failure.
				if (callback != null)
					callback (requestOK);
			});
		}	
	}
}
