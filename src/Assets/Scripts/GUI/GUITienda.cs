/*
 * Hub screen of the shop. BeginState turns the player model to 180, sets the general camera zoom,
 * shows the shop background and enables the player camera, and EndState disables that camera
 * again. Some buttons change StateManager's current state directly. The locker and packs buttons
 * instead start a coroutine that requests fresh data, waits until every pending request has
 * resolved, and only then closes this screen and opens the next one. One shared flag keeps more
 * than one of these coroutines from running at a time.
 */
using System.Collections;
using UnityEngine;

public class GUITienda : GUIEstadoBase {
	
	public Camera CamaraJugador;
	public ControlesJugador ControlesJugador;

	/// <summary>
	/// Shared guard for GotoLocker and GotoPacks. It is set before either coroutine starts and
	/// cleared when it ends. BeginState also resets it, so the screen can be entered again if a
	/// coroutine was left unfinished.
	/// </summary>
	private bool _gotoLocker = false;
	
    // Prepara lo necesario para mostrarse
	public override void BeginState() 
	{
		base.BeginState();

        this.ControlesJugador.SetRotacion(180);
        this.ControlesJugador.CambiarZoom(EPosicionesCamaraJugador.General, true);

		pnFullScreen.MostrarFondo("fondotienda");

        CamaraJugador.enabled = true;
		
		_gotoLocker = false;
	}

	// Finaliza el estado, por lo que hay que limpiar y quitar lo que no se necesite
	// para la prox ventana
	public override void EndState()
	{
		base.EndState();
        CamaraJugador.enabled = false;
	}

	public override void Start()
	{
		base.Start();
	}
	
	public void OnItems()
	{
		StateManager.Instance.currentState = "GUITiendaObjetos";
	}
	
	public void OnObjetos()
	{
		// Ir a locker!
		if (!_gotoLocker)
		{
			_gotoLocker = true;
			StartCoroutine("GotoLocker");
		}
	}
	
	private IEnumerator GotoLocker()
	{
        DatosJugador.ActualizarDatosTiendaObjetos();
		if (DatosJugador.Jugador.equipo == null)
			DatosJugador.ActualizarEquipo();
		if (DatosJugador.Jugador.equipamiento == null)
			DatosJugador.ActualizarEquipamiento();
		// Polls once per frame until the refresh requests started above have all resolved, so
		// GUILocker opens with current shop, team and equipment data.
		while(DatosJugador.ObtenerDatosJugador().ResolviendoPeticiones) 
            yield return new WaitForEndOfFrame();
		
		// Ir:
		CloseAndGotoState("GUILocker");
		
		_gotoLocker = false;
	}


    private IEnumerator GotoPacks()
    {
        DatosJugador.ActualizarDatosTiendaPacks();
        if (DatosJugador.Jugador.equipo == null)
            DatosJugador.ActualizarEquipo();
        if (DatosJugador.Jugador.equipamiento == null)
            DatosJugador.ActualizarEquipamiento();
        while (DatosJugador.ObtenerDatosJugador().ResolviendoPeticiones) 
            yield return new WaitForEndOfFrame();

        // Ir:
        CloseAndGotoState("GUIPacksStore");

        // This is the same flag the locker path uses, so a pending packs transition also blocks
        // OnObjetos, and the reverse is true too.
        _gotoLocker = false;
    }
	
	public void OnComprarDinero()
	{
		ColaMensajes.EncolarMensajeTiendaDinero();
	}
	
	public void OnComprarEscudos()
	{
		ColaMensajes.EncolarMensajeTiendaEscudos();
	}
	
	public void OnMejorarObjetos()
	{
		StateManager.Instance.currentState = "GUIMejoraObjetos";
	}

    public void OnPacks()
    {
        // Ir a packs!
        if (!_gotoLocker)
        {
            _gotoLocker = true;

            StartCoroutine("GotoPacks");
        }
    }
	
	public void OnLoadScene(string name) 
	{
		// Primer forzado de intersticial tiene que tener el valor 0 para que
		// se muestre sí o sí:
		int forzado = PlayerPrefs.GetInt("Tienda_CompraRealizada", 0);
		
		// GetInt returns the default 0 while the key is absent, so the interstitial check runs on
		// every call until the key holds another value.
		if(forzado == 0)
        {
            AdManager.CheckInterstitial("SalidaTiendaSinCompra");
        }
	}
}
