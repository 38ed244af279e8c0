/*
 * Screen state with three fan tabs (my fans, get more, rewards) that share one moving marker.
 * BeginState asks DatosJugador to refresh fans and hides all panels. Update then waits until the
 * player's pending requests finish before it picks a tab, and OnActualizandoDatos restarts that
 * wait after panels send adds or deletes. The tab handlers set SeccionActual and call
 * ActualizarComponentes, which moves the marker, shows only the matching panel and updates the
 * total.
 */
using UnityEngine;

public class GUIFans : GUIEstadoBase
{
	public TweenPosition	twMarcador;
		
	public GameObject		headMisFans;
	public PanelMisFans		MisFans;
	
	public GameObject		headConsigueMas;
	public PanelMasFans		MasFans;
	
	public GameObject		headPremios;
	public PanelPremios		Premios;
	
	public UILabel			lbTotalFans;
	
	
	public bool				EsEnHome;
	bool 					esperaPeticion;
	TabsFans				SeccionActual;
	int						fansPrev;
	
	
	public override void BeginState()
	{
		// Llamamos al método de la clase base
		base.BeginState();
		
		DatosJugador.ActualizarFans();
		
		esperaPeticion = true;
		
		MisFans.Activar(false);
		MasFans.Activar(false);
		Premios.Activar(false);
		
		if(!EsEnHome)
		{
			pnFullScreen.MostrarFondo("fondocrearavatar");
		}
	}	
	
	public void OnCerrar()
	{
		StateManager.Instance.currentState = (EsEnHome ? "GUIPrincipal" : "GUIOpciones");
	}
	
	public override void Update()
	{
		base.Update();
		
		// Runs once per wait. For example, entering with 3 fans (fansPrev 0) opens MisFans, and
		// adding one gives 4, which opens MisFans again so its list rebuilds. An unchanged count
		// just refreshes the current tab, and zero fans opens ConseguirMas and hides the MisFans
		// header.
		if(esperaPeticion && !DatosJugador.ObtenerDatosJugador().ResolviendoPeticiones)
		{
			esperaPeticion = false;
			
			int fans = DatosJugador.Jugador.fans.fans.Count;
			
			if(fans > 0)
			{
				if(fansPrev != fans)
				{
					OnCambiarTusFans();
				}
				else
				{
					ActualizarComponentes();
				}
			}
			else
			{
				OnCambiarMasFans();
			}
			
			fansPrev = fans;
			
			NGUITools.SetActive(headMisFans.gameObject, (fans > 0));
		}
	}
	
	public void ActualizarComponentes()
	{
		// Starting from the marker's current position and restarting the tween lets it glide from
		// wherever it stopped to the active tab's header.
		twMarcador.from = twMarcador.transform.localPosition;
		
		twMarcador.to = (SeccionActual == TabsFans.MisFans	? headMisFans.transform.localPosition	: 
					    (SeccionActual == TabsFans.ConseguirMas ? headConsigueMas.transform.localPosition : headPremios.transform.localPosition));
		
		twMarcador.Reset();
		twMarcador.PlayForward();
		
		MisFans.Activar(SeccionActual == TabsFans.MisFans);
		MasFans.Activar(SeccionActual == TabsFans.ConseguirMas);
		Premios.Activar(SeccionActual == TabsFans.Premios);
		
		lbTotalFans.text = DatosJugador.Jugador.fans.fans.Count.ToString();
	}
	
	public void OnCambiarTusFans()
	{
		SeccionActual = TabsFans.MisFans;
		ActualizarComponentes();
	}
	
	public void OnCambiarMasFans()
	{
		SeccionActual = TabsFans.ConseguirMas;
		ActualizarComponentes();
	}
	
	public void OnCambiarPremios()
	{
		SeccionActual = TabsFans.Premios;
		ActualizarComponentes();
	}
	
	public void OnActualizandoDatos()
	{
		esperaPeticion = true;
	}
}
