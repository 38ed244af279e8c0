/*
 * Shows one round of the league's cup as a list of match widgets and moves the play button through
 * the cup's stages. Actualizar rebuilds the list, but skips while _jugando is set so widgets whose
 * matches are still playing are not destroyed. OnJugar has four branches: collect the prize when
 * the cup is over, play the listed matches in turn, complete the round on the server when there is
 * no current rival, or pass the rival to Retos and switch to rival selection.
 */
using UnityEngine;
using System.Collections;

// La página de la copa del bloque de copa de GUILigas (panelesCopa).

/// <summary>
/// Ronda de copa (liga.copa): sus cruces, los ajenos se juegan en pantalla y luego el propio; si ya no estoy en la ronda,
/// se completa en el servidor; acabada la copa, se recoge su premio.
/// </summary>
public class WidgetsLigaCopa : PanelLiga {
	public UITable grListado;
	public GameObject PrefabPartidoLiga;
	public GameObject CartelJugando;

	private bool _jugando = false;
	private BotonJugarLiga btnJugar;
	
	public override void Asignar(Liga liga, GUILigas ctrl){
		base.Asignar(liga , ctrl);
		
		Actualizar();

		NGUITools.SetActive(CartelJugando, false);
	}

	public override void Actualizar() {
		if(_jugando) {
			return;
		}
		
		// DestroyImmediate lowers childCount at once; a deferred Destroy would keep this loop
		// spinning.
		while(grListado.transform.childCount > 0){
			DestroyImmediate(grListado.transform.GetChild(0).gameObject);
		}
		
		// A finished cup shows its last round; any round below rondaactual is flagged as already
		// played.
		int ronda = ligaActual.CopaAcabada ? ligaActual.copa.partidos.Count - 1 : ligaActual.copa.rondaactual;
		foreach(PartidoLiga partido in ligaActual.copa.partidos[ronda]){
			GameObject newObj = NGUITools.AddChild(grListado.gameObject , PrefabPartidoLiga);
			newObj.GetComponent<WidgetsPartidoLiga>().Asignar(partido, ronda < ligaActual.copa.rondaactual);
		}
		
		grListado.Reposition();
	}

	public override void ConfigurarBotonJugar(BotonJugarLiga bJugar) {
		btnJugar = bJugar;
		ConfigurarBotonJugar();
	}

	private void ConfigurarBotonJugar() {
		// The button stays hidden while the matches are being played.
		NGUITools.SetActive(btnJugar.goBotonJugar , !_jugando);

		string txtBoton = "ligas_jugarjornada";
		if(ligaActual.CopaAcabada) {
			txtBoton = "liga_recogerrecompensas";
		}else if(ligaActual.FaltanEquiposPorJugar()) {
			txtBoton = "ligas_comenzarjornada";
		}
		
		btnJugar.lbBotonJugar.text = I18N.GetString(txtBoton).ToUpper();
	}

	public override void OnJugar() {
		if(ligaActual.CopaAcabada) {
			Controlador.OnRecogerMostrar();
		}else if(ligaActual.FaltanEquiposPorJugar()) {
			NGUITools.SetActive(CartelJugando, true);
			_jugando = true;
			StartCoroutine(JugarPartidos());
		}else if(ligaActual.GetRivalActual() == null) {
			// Eliminado: la ronda se completa sin mí
			Controlador.OnMostrarLoading();
			StartCoroutine(UtilidadesRedLigas.CompletarRonda(ligaActual.idliga, RondaCompletada));
		}else{
			Retos.LimpiarDatos();
			Retos.IdLiga = ligaActual.idliga;
			Retos.ticketsPartidoLiga = ligaActual.copa.costetickets;
			Retos.RivalSeleccionado = ligaActual.GetRivalRetoActual();
			Retos.DetallesRival = ligaActual.PrepararDetallesPartido();
			StateManager.Instance.currentState = "GUISeleccionarRival";
		}
	}
	
	private IEnumerator JugarPartidos() {
		ConfigurarBotonJugar();
		
		// Each widget's match coroutine runs to its end before the next one starts.
		foreach(WidgetsPartidoLiga wPartido in grListado.GetComponentsInChildren<WidgetsPartidoLiga>()){
			yield return wPartido.JugarPartido();
		}
		
		_jugando = false;
		NGUITools.SetActive(CartelJugando, false);
		
		// With no rival left after playing, OnJugar is run again to take its next branch.
		if(ligaActual.GetRivalActual() == null) {
			OnJugar();
		}else{
			ConfigurarBotonJugar();
		}
	}
	
	private void RondaCompletada(ErrorRedBase error, Liga.DatosAvanceJornada datos) {
		if(!error.isOK) {
			ColaMensajes.EncolarMensajeBasicoServer(error);
		}else if(ligaActual.copa.rondaactual < ligaActual.copa.rondastotales - 1) {
			ligaActual.AvanzarJornada(0, 0, datos);
		}else{
			ligaActual.AvanzarCopaNoParticipada();
		}
		
		// Runs after both errors and successes.
		Controlador.OnReconfigurarForzado();
	}
}
