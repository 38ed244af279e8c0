/*
 * Shows the player's attack, defense, technique and speed, with equipment increments applied, plus
 * their sum. Both Actualizar paths apply AplicarIncrementos, compare the result with the cached
 * `actuales`, and launch a floating +n or -n effect for each stat that changed. They then write
 * the labels and store the result as the new baseline. On the first call `actuales` is null, so
 * only the labels are set. The parameterless overload reads its input from DatosJugador.Jugador
 * and Config.BonusEquipoActual.
 */
using UnityEngine;
using System;

/// <summary>
/// Resumen de habilidades para las equipaciones y tal
/// </summary>
public class ResumenHabilidades : MonoBehaviour {
	public WidgetsResumenHabilidades widgets;

	/// <summary>
	/// Values shown by the last Actualizar; each change effect is measured against them.
	/// </summary>
	private Jugador_Habilidades actuales;

	public void Actualizar() {
		// Increments are applied to this new object, built from the player's skills, and it
		// becomes the new `actuales` at the end.
		Jugador_Habilidades prev = new Jugador_Habilidades(DatosJugador.Jugador.habilidades);
		
		// Ahora hacemos el efecto de aumento de inmediato
		if( DatosJugador.Jugador.equipo != null ) {
			DatosJugador.Jugador.equipo.AplicarIncrementos(ref prev,Config.BonusEquipoActual);
		} else {
			// Without equipment only a log entry is written, and the unmodified base skills are
			// displayed and cached.
			PRINOTRADebug.LogError("PanelEquiparRepararController: Equipo es null !");
		}
		
		if( actuales != null ) {
			// For example, a cached attack of 40 and a new one of 43 gives +3 and a rising effect;
			// a new value of 37 gives -3 and a falling one.
			int aumento = prev.ataque - actuales.ataque;
			
			if( aumento > 0 ) { CrearEfectoAumento(widgets.lbAtaque,aumento); }
			else if( aumento < 0 ) { CrearEfectoDisminucion(widgets.lbAtaque,aumento); 	}
			
			aumento = prev.defensa - actuales.defensa;
			if( aumento > 0 ) { CrearEfectoAumento(widgets.lbDefensa,aumento); }
			else if( aumento < 0 ) { CrearEfectoDisminucion(widgets.lbDefensa,aumento); }
			
			aumento = prev.tecnica - actuales.tecnica;
			if( aumento > 0 ) { CrearEfectoAumento(widgets.lbTecnica,aumento);	} 
			else if( aumento < 0 ) { CrearEfectoDisminucion(widgets.lbTecnica,aumento); }
			
			aumento = prev.velocidad - actuales.velocidad;
			if( aumento > 0 ) { CrearEfectoAumento(widgets.lbVelocidad,aumento); } 
			else if( aumento < 0 ) { CrearEfectoDisminucion(widgets.lbVelocidad,aumento); }					
		}
		
		widgets.lbAtaque.text = prev.ataque.ToString();
		widgets.lbDefensa.text = prev.defensa.ToString();
		widgets.lbTecnica.text = prev.tecnica.ToString();
		widgets.lbVelocidad.text = prev.velocidad.ToString();
		
		// Actualizamos habilidades actuales
		actuales = prev;
		MostrarTotal(actuales);
	}
	
	// Version con habilidades incrementadas de verdad
	public void Actualizar(Jugador_Habilidades habilidadesIncrementadas, Equipo equipacion, Incremento bonusequipo) {
		Actualizar(habilidadesIncrementadas,equipacion,bonusequipo,true);
	}
	/// <summary>
	/// When crearEfecto is false, the labels and `actuales` are still updated, so the next animated
	/// call measures its changes from these values.
	/// </summary>
	public void Actualizar(Jugador_Habilidades habilidadesIncrementadas,Equipo equipacion,Incremento bonusequipo, bool crearEfecto) {
		if( equipacion != null ) {
			// Esto le aplica incremento de equipacion + bonus si es que lo hubiera
			equipacion.AplicarIncrementos(ref habilidadesIncrementadas,bonusequipo);
		}  else {
			PRINOTRADebug.LogWarning("ResumenHabilidades: Equipacion == null!");
		}
		
		if( crearEfecto && actuales != null ) {
			int aumento = habilidadesIncrementadas.ataque - actuales.ataque;
			
			if( aumento > 0 ) { CrearEfectoAumento(widgets.lbAtaque,aumento); }
			else if( aumento < 0 ) { CrearEfectoDisminucion(widgets.lbAtaque,aumento); 	}
			
			aumento = habilidadesIncrementadas.defensa - actuales.defensa;
			if( aumento > 0 ) { CrearEfectoAumento(widgets.lbDefensa,aumento); }
			else if( aumento < 0 ) { CrearEfectoDisminucion(widgets.lbDefensa,aumento); }
			
			aumento = habilidadesIncrementadas.tecnica - actuales.tecnica;
			if( aumento > 0 ) { CrearEfectoAumento(widgets.lbTecnica,aumento); } 
			else if( aumento < 0 ) { CrearEfectoDisminucion(widgets.lbTecnica,aumento); }
			
			aumento = habilidadesIncrementadas.velocidad - actuales.velocidad;
			if( aumento > 0 ) { CrearEfectoAumento(widgets.lbVelocidad,aumento); } 
			else if( aumento < 0 ) { CrearEfectoDisminucion(widgets.lbVelocidad,aumento); }					
		}
		
		widgets.lbAtaque.text = habilidadesIncrementadas.ataque.ToString();
		widgets.lbDefensa.text = habilidadesIncrementadas.defensa.ToString();
		widgets.lbTecnica.text = habilidadesIncrementadas.tecnica.ToString();
		widgets.lbVelocidad.text = habilidadesIncrementadas.velocidad.ToString();
		
		// Actualizamos habilidades actuales
		actuales = habilidadesIncrementadas;
		MostrarTotal(actuales);
	}

	// Pequeñas animaciones sobre cada label de habilidades
	private void CrearEfectoAumento(UILabel clon,int valor) {
		UIEffect.PresetAnimacionSubiendo(clon,"+" + valor.ToString(),30f);
	}
	private void CrearEfectoDisminucion(UILabel clon,int valor) {		
		// A negative valor already carries its minus sign, so no prefix is added here, unlike the
		// "+" added for increases.
		UIEffect.PresetAnimacionBajando(clon,valor.ToString(),30f);
	}

	// Mostrar la suma total de puntos de las habilidades
	private void MostrarTotal(Jugador_Habilidades hab) {
		// Only the four displayed stats are summed; this class never writes lbMoral.
		int sum = hab.ataque + hab.defensa + hab.velocidad + hab.tecnica;

		// Unlike the stat labels, the sum label may be left unassigned in the inspector without
		// causing an error.
		if( widgets != null && widgets.lblSuma != null )
			widgets.lblSuma.text = sum.ToString();
	}
}

/// <summary>
/// Marked Serializable so Unity shows and stores these label references as a nested group on the
/// component.
/// </summary>
[Serializable]
public class WidgetsResumenHabilidades
{
	public UILabel lbAtaque;
	public UILabel lbDefensa;
	public UILabel lbMoral;
	public UILabel lbTecnica;
	public UILabel lbVelocidad;
	public UILabel lblSuma;

	public GameObject PanelResumenHabilidades;
}
