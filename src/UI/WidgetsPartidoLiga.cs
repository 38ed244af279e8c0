/*
 * Draws one league match row and animates its result. Asignar stores the match and sets names,
 * shields and highlight for each side. ActualizarComponentes then derives the status label, scores
 * and status sprite from the match's estado. JugarPartido, stepped by the round panel, reveals the
 * known final score goal by goal over a configured time and then finalizes the match.
 */
using System;
using System.Collections;
using UnityEngine;

public class WidgetsPartidoLiga : MonoBehaviour {
	public WidgetsEquipoPartidoLiga EquipoIzquierdo;
	public WidgetsEquipoPartidoLiga EquipoDerecho;
	public UILabel lbEstadoPartido;
	public UISprite spFondoEstadoPartido;
	public UISprite spFondo;
	public Color cTextoPartidoMio;
	
	private PartidoLiga partidoActual;
	private int resultadoAnfitrionEnCurso;
	private int resultadoVisitanteEnCurso;
	
	public void Asignar(PartidoLiga partido, bool pasado = false) {
		if (partido.equipoAnfitrion == null
		    || partido.equipoVisitante == null)
		{
			Debug.Log("No he precargado los enlaces entre partido y liga");
			// The match is not stored in this case, so JugarPartido does nothing for this row.
			return;
		}
		
		partidoActual = partido;
		
		EquipoIzquierdo.lbNombre.text = partido.equipoAnfitrion.mio ? Config.Cuenta.equipoactual.datosbaseequipo.nombreequipo : partido.equipoAnfitrion.datosbaseequipo.nombreequipo;
		if(partido.equipoAnfitrion.mio){
			EquipoIzquierdo.ecEscudo.ConfigurarMiEscudo();
		}else if(partido.equipoAnfitrion.datosbaseequipo.imagenescudo != null){
			EquipoIzquierdo.ecEscudo.Configurar(partido.equipoAnfitrion.datosbaseequipo.imagenescudo);
		}else if(partido.equipoAnfitrion.datosbaseequipo.jsonescudo != null){
			EquipoIzquierdo.ecEscudo.Configurar(partido.equipoAnfitrion.datosbaseequipo.jsonescudo);
		}
		
		EquipoDerecho.lbNombre.text = partido.equipoVisitante.mio ? Config.Cuenta.equipoactual.datosbaseequipo.nombreequipo : partido.equipoVisitante.datosbaseequipo.nombreequipo;
		if(partido.equipoVisitante.mio){
			EquipoDerecho.ecEscudo.ConfigurarMiEscudo();
		}else if(partido.equipoVisitante.datosbaseequipo.imagenescudo != null){
			EquipoDerecho.ecEscudo.Configurar(partido.equipoVisitante.datosbaseequipo.imagenescudo);
		}else if(partido.equipoVisitante.datosbaseequipo.jsonescudo != null){
			EquipoDerecho.ecEscudo.Configurar(partido.equipoVisitante.datosbaseequipo.jsonescudo);
		}
		
		if (partido.equipoAnfitrion.mio || partido.equipoVisitante.mio) {
			spFondo.spriteName = "barra-partido-mio";
			EquipoIzquierdo.lbNombre.color = cTextoPartidoMio;
			EquipoDerecho.lbNombre.color = cTextoPartidoMio;
		}
		
		if (!partido.equipoAnfitrion.mio) {
			// The highlight is destroyed, not hidden, so reusing this widget for a match where
			// that side is the player's cannot bring it back.
			Destroy(EquipoIzquierdo.spResalteMio);
		}
		if (!partido.equipoVisitante.mio) {
			Destroy(EquipoDerecho.spResalteMio);
		}
		
		// For past matches the loser is dimmed to half alpha; a draw dims neither side.
		if (pasado && partido.r1 > partido.r2) {
			EquipoDerecho.lbNombre.alpha = 0.5f;
			EquipoDerecho.ecEscudo.SetAlpha(0.5f);
		}else if (pasado && partido.r2 > partido.r1) {
			EquipoIzquierdo.lbNombre.alpha = 0.5f;
			EquipoIzquierdo.ecEscudo.SetAlpha(0.5f);
		}
		
		ActualizarComponentes();
	}
	
	void ActualizarComponentes() {
		lbEstadoPartido.text = I18N.GetString("liga_partido_" + partidoActual.estado.ToString()).ToUpper();
		// SinComenzar shows -, EnJuego shows the running count, and any other state shows the
		// final r1 and r2.
		EquipoIzquierdo.lbResultado.text = partidoActual.estado == EEstadoPartidoLiga.SinComenzar ? "-" : (partidoActual.estado == EEstadoPartidoLiga.EnJuego ? resultadoAnfitrionEnCurso : partidoActual.r1).ToString();
		EquipoDerecho.lbResultado.text = partidoActual.estado == EEstadoPartidoLiga.SinComenzar ? "-" : (partidoActual.estado == EEstadoPartidoLiga.EnJuego ? resultadoVisitanteEnCurso : partidoActual.r2).ToString();
		
		if(partidoActual.estado == EEstadoPartidoLiga.EnJuego){
			spFondoEstadoPartido.spriteName = "estado-partido-en-juego";
		}
		if(partidoActual.estado == EEstadoPartidoLiga.Finalizado){
			spFondoEstadoPartido.spriteName = "estado-partido-terminado";
		}
	}
	
	public IEnumerator JugarPartido() {
		// Only matches between two other teams that are not finished are simulated; the player's
		// own match is left to be played.
		if (partidoActual != null
		    && !partidoActual.equipoAnfitrion.mio
		    && !partidoActual.equipoVisitante.mio
		    && partidoActual.estado != EEstadoPartidoLiga.Finalizado)
		{
			partidoActual.estado = EEstadoPartidoLiga.EnJuego;
			ActualizarComponentes();
			
			float duracionTotalPartido = (DatosJugador.Jugador.liga.tocacopa) ? (Config.Configuracion.ligastiemposimulacionpartido/4f) : Config.Configuracion.ligastiemposimulacionpartido;
			// Time is split over the goals still to reveal: a 2-1 result with 12 s in total gives
			// 4 s per goal. A cup round uses a quarter of the configured time.
			int golesRestantes = partidoActual.r1 + partidoActual.r2 - (resultadoAnfitrionEnCurso + resultadoVisitanteEnCurso);
			// A 0-0 match waits the full time once, because the do-while body runs at least once
			// and adds no goal.
			float duracionGol = golesRestantes > 0 ? duracionTotalPartido / golesRestantes : duracionTotalPartido;
			
			// Implementación prototipo
			do {
				
				yield return new WaitForSeconds(duracionGol);
				
				if(resultadoAnfitrionEnCurso < partidoActual.r1 && resultadoVisitanteEnCurso < partidoActual.r2){
					// While both sides still owe goals, Range(0, 2) returns 0 or 1 and picks the
					// scorer with even odds. After that, only the side still short scores.
					if(UnityEngine.Random.Range(0 , 2) < 1){
						resultadoAnfitrionEnCurso += 1;
					}else{
						resultadoVisitanteEnCurso += 1;
					}
				}else if(resultadoAnfitrionEnCurso < partidoActual.r1){
					resultadoAnfitrionEnCurso += 1;
				}else if(resultadoVisitanteEnCurso < partidoActual.r2){
					resultadoVisitanteEnCurso += 1;
				}
				ActualizarComponentes();
			} while(resultadoAnfitrionEnCurso < partidoActual.r1 || resultadoVisitanteEnCurso < partidoActual.r2);
			
			partidoActual.Finalizar();
			ActualizarComponentes();
		}
	}
}

[Serializable] 
public class WidgetsEquipoPartidoLiga  {
	public UILabel lbNombre;
	public UILabel lbResultado;
	public UIEscudoConfigurable ecEscudo;
	public UISprite spResalteMio;
}
