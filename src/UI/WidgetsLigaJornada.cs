/*
 * Shows one round of a league as a list of match widgets and runs the simulation of the other
 * teams' matches in that round. Actualizar only sets a flag. Update turns that flag into one
 * coroutine, which waits for the end of the frame and rebuilds the list when flJornadaCambiada is
 * set and no round is being played. The subestado decides the play button text and what OnJugar
 * does: start the round, go to the player's own match, or collect rewards once the league is over.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class WidgetsLigaJornada : PanelLiga {
	private enum EJornadaLigaSubestados {
		Sin_Empezar,
		Jugando,
		Falto_Yo
	}
	
	public UILabel lbJornada;
	public UITable grListado;
	public UIDraggablePanel pnListado;
	public GameObject PrefabPartidoLiga;
	public GameObject CartelJugando;
	public GameObject MarcadorJornadaActual;

	private bool _doActualizar = false;
	
	private int jornadaVisualizada;
	private BotonJugarLiga btnJugar;
	private EJornadaLigaSubestados _subestado;
	
	public override void Asignar(Liga liga, GUILigas ctrl){
		bool changedLiga = (liga != ligaActual);
		
		base.Asignar(liga , ctrl);
		
		_subestado = ligaActual.FaltanEquiposPorJugar() ? EJornadaLigaSubestados.Sin_Empezar : EJornadaLigaSubestados.Falto_Yo;
		
		// When the season is over, the last round is shown: with totaljornadas 10 and
		// jornadaactual 10, the index is partidos.Count - 1. Otherwise the index is partidoactual.
		jornadaVisualizada = ligaActual.totaljornadas <= ligaActual.jornadaactual ? ligaActual.partidos.Count -1 : ligaActual.partidoactual;
		ligaActual.flJornadaCambiada = changedLiga ? true : ligaActual.flJornadaCambiada;

		Actualizar();

		NGUITools.SetActive(CartelJugando, false);
	}

	public override void Actualizar() {
		_doActualizar = true;
	}

	public IEnumerator ActualizarRetrasado(){
		// necesitamos esperar a registrar sizes de clips
		yield return new WaitForEndOfFrame();

		if(_subestado != EJornadaLigaSubestados.Jugando && ligaActual.flJornadaCambiada) {
			ActualizarYa();
		}
	}

	public void ActualizarYa() {
		// The round number is offset by jornadaminima and printed 1-based: jornadaminima 5 and
		// index 2 give 7, shown as 8. The marker below appears only when jornadaactual equals that
		// 7.
		int jornadaMostrada = ligaActual.jornadaminima + jornadaVisualizada;
		lbJornada.text = string.Format(I18N.GetString("ligas_jornada") , (jornadaMostrada+1).ToString()).ToUpper();

		grListado.Reposition();
		
		ClearElementos();
		
		grListado.Reposition();
		
		foreach(PartidoLiga partido in ligaActual.partidos[jornadaVisualizada]){
			GameObject newObj = NGUITools.AddChild(grListado.gameObject , PrefabPartidoLiga);
			WidgetsPartidoLiga wgPartido = newObj.GetComponent<WidgetsPartidoLiga>();
			wgPartido.Asignar(partido);
		}
		
		grListado.Reposition();

		ligaActual.flJornadaCambiada = false;

		NGUITools.SetActive(MarcadorJornadaActual , ligaActual.jornadaactual == jornadaMostrada);
	}

	public override void ConfigurarBotonJugar(BotonJugarLiga bJugar) {
		btnJugar = bJugar;
		ConfigurarBotonJugar();
	}

	private void ConfigurarBotonJugar() {
		NGUITools.SetActive(btnJugar.goBotonJugar , _subestado != EJornadaLigaSubestados.Jugando);

		string txtBoton = string.Empty;
		if(ligaActual.LigaAcabada) {
			txtBoton = "liga_recogerrecompensas";
		}else if(_subestado == EJornadaLigaSubestados.Falto_Yo) {
			txtBoton = "ligas_jugarjornada";
		}else{
			txtBoton = "ligas_comenzarjornada";
		}
		
		btnJugar.lbBotonJugar.text = I18N.GetString(txtBoton).ToUpper();
	}

	public override void OnJugar() {
		if(ligaActual.LigaAcabada) {
			Controlador.OnRecogerMostrar();
		}else if(_subestado == EJornadaLigaSubestados.Sin_Empezar) {
			NGUITools.SetActive(CartelJugando, true);

			if(jornadaVisualizada != ligaActual.partidoactual) {
				jornadaVisualizada = ligaActual.partidoactual;
				ActualizarYa();
			}
			
			_subestado = EJornadaLigaSubestados.Jugando;
			StartCoroutine(JugarPartidos());
		}else if(_subestado == EJornadaLigaSubestados.Falto_Yo) {
			EquipoLiga rivalActual = ligaActual.GetRivalActual();
			
			if(rivalActual == null){
				Debug.Log("No tengo rival en esta jornada");
				return;
			}
			
			// The Retos state is filled for the player's own match. A null DetallesRival sends the
			// flow to GUIRetos with a PlayerPrefs flag set, instead of to rival selection.
			Retos.LimpiarDatos();	
			Retos.IdLiga = ligaActual.idliga;
			Retos.ticketsPartidoLiga = ligaActual.divisionActual.costeticketsjornada;
			Retos.RivalSeleccionado = ligaActual.GetRivalRetoActual();
			Retos.DetallesRival = ligaActual.PrepararDetallesPartido();
			
			if (Retos.DetallesRival == null)
			{
				PlayerPrefs.SetInt("BALF:FixLigas", 1);
				StateManager.Instance.currentState = "GUIRetos";
			}
			else
			{
				StateManager.Instance.currentState = "GUISeleccionarRival";
			}
		}
	}
	
	private void ClearElementos() {
		List <GameObject> _toDestroy = new List <GameObject> ();
		// Children are collected first and destroyed afterwards, so the Transform is not changed
		// while it is being enumerated. DestroyImmediate removes them before the new rows are
		// added.
		foreach (Transform child in grListado.gameObject.transform) {
			_toDestroy.Add(child.gameObject); 
		}
		
		_toDestroy.ForEach(delegate(GameObject child) {
			DestroyImmediate(child); 
		});
	}
	
	private IEnumerator JugarPartidos() {
		ConfigurarBotonJugar();
		
		// Los partidos en UI están puestos en orden inverso
		List <WidgetsPartidoLiga> wPartidos = new List <WidgetsPartidoLiga> (grListado.GetComponentsInChildren <WidgetsPartidoLiga> ());
		// Each nested enumerator is stepped by hand and its Current is yielded. This way the
		// scroll's end-of-frame wait and the match's WaitForSeconds are honoured in turn by this
		// coroutine.
		for(int i = wPartidos.Count - 1; i >= 0; i--){
			IEnumerator centrador = MoverScroll(pnListado , wPartidos[i].gameObject);
			while(centrador.MoveNext()) {
				yield return centrador.Current;
			}
			
			IEnumerator jugador = wPartidos[i].JugarPartido();
			while(jugador.MoveNext()) {
				yield return jugador.Current;
			}
		}
		
		_subestado = EJornadaLigaSubestados.Falto_Yo;
		ConfigurarBotonJugar();
		
		NGUITools.SetActive(CartelJugando, false);
		
		ligaActual.CalcularPosiciones();
		
		grListado.Reposition();
		// Every PanelLiga under the same parent, this one included, is asked to redraw with the
		// new standings.
		foreach(PanelLiga widget in transform.parent.gameObject.GetComponentsInChildren<PanelLiga>()){
			widget.Actualizar();
		}
	}
	
	private IEnumerator MoverScroll(UIDraggablePanel drag , GameObject current) {
		yield return new WaitForEndOfFrame();
		
		Vector4 clip = drag.panel.clipRange;
		Transform dt = drag.panel.cachedTransform;
		
		Vector3 center = dt.localPosition;
		center.x += clip.x;
		center.y += clip.y;
		
		center = dt.parent.TransformPoint(center);
		Vector3 cp = dt.InverseTransformPoint(current.transform.position);
		Vector3 cc = dt.InverseTransformPoint(center);
		
		// The offset moves the item to the clip centre, with both points measured in the panel's
		// local space. Axes with drag scale 0 are zeroed, so the list only scrolls along its
		// draggable axes.
		Vector3 offset = cc - cp;
		
		if(drag.scale.x == 0f) offset.x = 0f;
		if(drag.scale.y == 0f) offset.y = 0f;
		if(drag.scale.z == 0f) offset.z = 0f;
		
		drag.MoveRelative(offset);
	}

	private void OnJornadaPrevia(){
		if(_subestado != EJornadaLigaSubestados.Jugando) {
			// Browsing wraps: going back from round 0 lands on the last round, and going forward
			// from the last lands on 0. Browsing is ignored while the round is being played.
			jornadaVisualizada = jornadaVisualizada == 0 ? ligaActual.partidos.Count -1 : jornadaVisualizada - 1;
			ligaActual.flJornadaCambiada = true;
			Actualizar();
		}
	}

	private void OnJornadaSiguiente() {
		if(_subestado != EJornadaLigaSubestados.Jugando) {
			jornadaVisualizada = jornadaVisualizada == ligaActual.partidos.Count -1 ? 0 : jornadaVisualizada + 1;
			ligaActual.flJornadaCambiada = true;
			Actualizar();
		}
	}

	private void Update(){
		if (_doActualizar) {
			_doActualizar = false;
			
			StartCoroutine(ActualizarRetrasado());
		}
	}
}
