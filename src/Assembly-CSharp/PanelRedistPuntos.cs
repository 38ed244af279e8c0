using UnityEngine;
using System;

/// <summary>
/// Panel to spread skill points across attack, defence, technique and speed; edits go to
/// _habilidades and reach the player only after the server accepts.
/// </summary>
public class PanelRedistPuntos : MonoBehaviour
{
	[Serializable]
	public class WidgetHabilidad {
		public UILabel Valor;

		public UIImageButton Add;
		public UIImageButton Sub;
	}

	public UILabel			Titulo;			// Ataque
	public UILabel			PuntosRestantes;	// Puntos de habilidad que te quedan
	public UILabel          CosteEscudos;		// Coste en creditos de cambiar las habilidades

	public ResumenHabilidades Resumen;

	public WidgetHabilidad WidgetAtaque;
	public WidgetHabilidad WidgetDefensa;
	public WidgetHabilidad WidgetTenica;
	public WidgetHabilidad WidgetVelocidad;
	
	PanelesFullscreen _fullScreen;
	Jugador_Habilidades _habilidades;

	/// <summary>
	/// Se llama al crearse por primera vez o cuando se reactiva el objeto
	/// </summary>
	void OnEnable() {
		Debug.Log("REDIST HABILITADO");
		// Runs on every enable, so the panel always reopens from the player's stored skills and
		// drops unsent edits.
		Reactivar();
	}

	/// <summary>
	/// Si vuelve a salir el panel sin cambios, recargamos la info de las habilidades del jugador
	/// </summary>
	void Reactivar()
	{
		GameObject goRootFullScreen = GameObject.FindGameObjectWithTag("Root FullScreen");
		
		// Without the tagged root, _fullScreen stays null and the loading overlay is skipped.
		if( goRootFullScreen != null ) {
			_fullScreen = goRootFullScreen.GetComponent<PanelesFullscreen>();
		}

		Titulo.text = I18N.GetString("personalizar_redist").ToUpper();
		CosteEscudos.text = Config.ConfigActual.config.costeredistpuntos.ToString();
		_habilidades = new Jugador_Habilidades(DatosJugador.Jugador.habilidades);
		ActualizarStatus();
	}

	/// <summary>
	/// Actualiza la zona de status de la ficha
	/// </summary>
	private void ActualizarWidgetHabilidad(PanelRedistPuntos.WidgetHabilidad hab,int valor) {
		// Each skill has a floor of 10; Add is usable only while free points remain, Sub only
		// above the floor.
		hab.Add.isEnabled = (_habilidades.phabilidad > 0);
		hab.Sub.isEnabled = (valor > 10);
		hab.Valor.text = valor.ToString();
	}
	
	/// <summary>
	/// Tenemos que actualizar todos los widgets!
	/// </summary>
	void ActualizarStatus()
	{
		ActualizarWidgetHabilidad(WidgetAtaque,_habilidades.ataque);
		ActualizarWidgetHabilidad(WidgetDefensa,_habilidades.defensa);
		ActualizarWidgetHabilidad(WidgetTenica,_habilidades.tecnica);
		ActualizarWidgetHabilidad(WidgetVelocidad,_habilidades.velocidad);		    
		PuntosRestantes.text = _habilidades.phabilidad.ToString();		    
	}
		
	/// <summary>
	/// Cancelar la redistribucion
	/// </summary>
	public void OnCancelar() {
		// Rebuilt from the player's stored skills, discarding every unsent change.
		_habilidades = new Jugador_Habilidades(DatosJugador.Jugador.habilidades);
		ActualizarStatus();
	}
	
	/// <summary>
	/// Overlay de redist puntos habilidad
	/// </summary>
	public void OnRedistPuntos() {
		int escudosActuales = DatosJugador.Jugador.recursos.escudos;
		
		// Credits are checked first; with too few, only the purchase prompt is queued and no
		// request is made.
		if( escudosActuales < Config.ConfigActual.config.costeredistpuntos ) {
			ColaMensajes.EncolarMensajeCompraCreditos();
			return;
		}

		// Unchanged skills never reach the confirmation or the server.
		if( _habilidades.EsIgualA(DatosJugador.Jugador.habilidades) ) {
			// No has cambiado nada
			ColaMensajes.EncolarMensajeBasicoServer(Config.Localizacion.GetMensaje("redist_puntos_igual"));
			return;
		}

		// Pedimos confirmacion
		ColaMensajes.EncolarMensajeBasicoServerConfirmacion(Config.Localizacion.GetMensaje("confirmar_redist_puntos"),OnRedistRealmente);
	}
	
	/// <summary>
	/// Aceptado redist puntos
	/// </summary>
	void OnRedistRealmente(bool acept) {
		// Nothing is sent unless the player confirms.
		if( true == acept ) {
			if( _fullScreen != null ) {
				_fullScreen.ShowLoading(true);
			}

			// Velocidad is passed before tecnica here, unlike the display order; energia and the
			// remaining points go as they stand.
			StartCoroutine(UtilidadesRedJugador.RedistPuntos(_habilidades.ataque,_habilidades.defensa,_habilidades.velocidad,_habilidades.tecnica,_habilidades.energia,_habilidades.phabilidad,
		    (ErrorRedBase error,Jugador_Habilidades respuesta) =>  {
		        // Loading is hidden before the result is checked, so it clears on both success and
		        // error.
		        if( _fullScreen ) {
					_fullScreen.ShowLoading(false);
		        }

		        if( error.isOK ) {
			        Jugador j = DatosJugador.Jugador;

					// Actualizamos el jugador en memoria
					j.habilidades = new Jugador_Habilidades(_habilidades);

					// Ahora por cojones no te pueden entrar mas puntos de los que hay en la moral
					j.recursos.energiaactual = Mathf.Min(j.habilidades.energia,j.recursos.energiaactual);

					// Cartel de despues
					ColaMensajes.EncolarMensajeBasicoServer(Config.Localizacion.GetMensaje("redist_puntos_ok"));
					
					// Progreso
					Resumen.Actualizar();

					// Estadisticas para el GA
					GA.API.Design.NewEvent("Personalizacion:Habilidades");
					GA.API.Design.NewEvent("EscudosGastados:CambioHabilidades",Config.ConfigActual.config.costeredistpuntos);
				} else {
			        ColaMensajes.EncolarMensajeBasicoServer(error);
				}
		    }));
		}
	}

	/// ------------------------------------- ///

	private int Aumentar(PanelRedistPuntos.WidgetHabilidad widget) {
		int cantidad = 0;
		// With no free points this returns 0 and the caller adds nothing.
		if( _habilidades.phabilidad > 0 ) {
			cantidad = 1;
			if( widget.Add.GetComponent<UIButtonAutoRepeat>() != null ) {
				cantidad = widget.Add.GetComponent<UIButtonAutoRepeat>().getCantidad();
				// The auto-repeat step is capped by the free points; e.g. 3 left and a step of 5
				// adds 3 and leaves 0.
				if( cantidad > _habilidades.phabilidad )
					cantidad = _habilidades.phabilidad;
				
				_habilidades.phabilidad -= cantidad;
				
				CrearEfectoAumento(widget.Valor,cantidad);
			} else {
				_habilidades.phabilidad--;
				CrearEfectoAumento(widget.Valor,1);
			}
		}
		
		return cantidad;
	}

	public void AumentarAtaque() {
		_habilidades.ataque += Aumentar(WidgetAtaque);
		ActualizarStatus();
	}

	public void AumentarDefensa() {
		_habilidades.defensa += Aumentar(WidgetDefensa);
		ActualizarStatus();
	}

	public void AumentarTecnica() {
		_habilidades.tecnica += Aumentar(WidgetTenica);
		ActualizarStatus();
	}

	public void AumentarVelocidad() {
		_habilidades.velocidad += Aumentar(WidgetVelocidad);
		ActualizarStatus();
	}

	/// ------------------------------------- ///

	private int Reducir(PanelRedistPuntos.WidgetHabilidad widget,int habilidadConcreta) {
		int cantidad = 0;
		if( habilidadConcreta > 10 ) {
			cantidad = 1;
			if( widget.Sub.GetComponent<UIButtonAutoRepeat>() != null ) {
				cantidad = widget.Sub.GetComponent<UIButtonAutoRepeat>().getCantidad();
				
				// The step is cut so the skill ends no lower than 10; e.g. skill 13 with a step of
				// 5 removes 3 and frees 3 points.
				if( (habilidadConcreta - cantidad) <= 10 ) {
					cantidad = habilidadConcreta - 10;				
				}
				
				_habilidades.phabilidad += cantidad;
				
				CrearEfectoDisminucion(widget.Valor,cantidad);
			} else {
				_habilidades.phabilidad++;
				CrearEfectoDisminucion(widget.Valor,1);
			}
		}
		
		return cantidad;
	}

	public void ReducirAtaque() {
		_habilidades.ataque -= Reducir(WidgetAtaque,_habilidades.ataque);
		ActualizarStatus();
	}

	public void ReducirDefensa() {
		_habilidades.defensa -= Reducir(WidgetDefensa,_habilidades.defensa);
		ActualizarStatus();
	}
	
	public void ReducirTecnica() {
		_habilidades.tecnica -= Reducir(WidgetTenica,_habilidades.tecnica);
		ActualizarStatus();
	}

	public void ReducirVelocidad() {
		_habilidades.velocidad -= Reducir(WidgetVelocidad,_habilidades.velocidad);
		ActualizarStatus();
	}

	// Pequeñas animaciones de cuando alguien subes una habilidad
	private void CrearEfectoAumento(UILabel clon, int cifra) {
		UIEffect.PresetAnimacionSubiendo(clon,"+"+cifra,30f);
	}
	
	// Pequeñas animaciones de cuando alguien baja una habilidad
	private void CrearEfectoDisminucion(UILabel clon, int cifra) {
		UIEffect.PresetAnimacionBajando(clon,"-"+cifra,30f);
	}
}
