using UnityEngine;

/// <summary>
/// Clase que representa uno de los paneles de mejora al subir de nivel.
/// </summary>
public class PanelMejoraPuntos : MonoBehaviour 
{
	/// <summary>
	/// Muestra el número de puntos de ataque en el componente pasado.
	/// </summary>
	public UILabel lbAtaque;

	/// <summary>
	/// Muestra el nº de puntos de defensa en el componente pasado.
	/// </summary>
	public UILabel lbDefensa;

	/// <summary>
	/// Muestra el número de puntos de técnica en el componente pasado.
	/// </summary>
	public UILabel lbTecnica;

	/// <summary>
	/// Muestra el número de puntos de velocidad en el componente pasado.
	/// </summary>
	public UILabel lbVelocidad;

	/// <summary>
	/// Muestra los puntos localizados para repartir.
	/// </summary>
	public UILabel lbPuntos;

	/// <summary>
	/// Objeto que permite gestionar pulsaciones sobre los botones.
	/// </summary>
	public BotonesHabilidades BotonesHabilidad;

	public GameObject BotonesConfirmacion;

	public GameObject BotonAsignar;

	/// <summary>
	/// Habilidades del jugador
	/// </summary>
	private Jugador_Habilidades habilidadesBase;

	public GameObject Controlador;

	/// <summary>
	/// Habilidades a modificar por las decisiones del jugador.
	/// </summary>
	private Jugador_Habilidades habilidadesModificadas;

	/// <summary>
	/// Indica si se espera a que terminen las peticiones del jugador.
	/// </summary>
	private bool aLaEspera = true;

	public void Reset()
	{
		// A copy, so edits stay local until Aceptar. The base keeps the player's own object for
		// comparison.
		habilidadesModificadas = new Jugador_Habilidades(DatosJugador.Jugador.habilidades);
		habilidadesBase = DatosJugador.Jugador.habilidades;
		ActualizarComponentes();
	}

	/// <summary>
	/// Actualiza los valores de las etiquetas
	/// </summary>
	private void ActualizarComponentes()
	{
		lbAtaque.text = habilidadesModificadas.ataque.ToString();
		lbDefensa.text = habilidadesModificadas.defensa.ToString();
		lbTecnica.text = habilidadesModificadas.tecnica.ToString();
		lbVelocidad.text = habilidadesModificadas.velocidad.ToString();
		// Only positive values get "+"; zero shows "0".
		lbPuntos.text = (habilidadesModificadas.phabilidad > 0 ? "+" : string.Empty) + habilidadesModificadas.phabilidad.ToString();
		
		// A change is detected only through spent points, by comparing with the base count.
		bool hayCambios = habilidadesModificadas.phabilidad < habilidadesBase.phabilidad;
		bool hayPuntosDisponibles = habilidadesModificadas.phabilidad > 0;
		
		NGUITools.SetActive(BotonesConfirmacion, hayCambios);
		// Auto-assign is offered only while points remain and none have been spent by hand.
		NGUITools.SetActive(BotonAsignar, hayPuntosDisponibles && !hayCambios );

		// The analytics event is sent at most once per component, because the flag is never reset.
		if (hayPuntosDisponibles && !hayCambios && !_asignarMostrado)
		{
			_asignarMostrado = true;
			GA.API.Design.NewEvent("AutoAsignacion:Mostrada");
		}

		// Down is enabled only while a stat is above its base, so it can never drop below its
		// original value.
		BotonesHabilidad.btnAtaqueDown.isEnabled = !(habilidadesModificadas.ataque == habilidadesBase.ataque);
		BotonesHabilidad.btnAtaqueUp.isEnabled = habilidadesModificadas.phabilidad > 0;

		BotonesHabilidad.btnDefensaDown.isEnabled = !(habilidadesModificadas.defensa == habilidadesBase.defensa);
		BotonesHabilidad.btnDefensaUp.isEnabled = habilidadesModificadas.phabilidad > 0;

		BotonesHabilidad.btnTecnicaDown.isEnabled = !(habilidadesModificadas.tecnica == habilidadesBase.tecnica);
		BotonesHabilidad.btnTecnicaUp.isEnabled = habilidadesModificadas.phabilidad > 0;
		
		BotonesHabilidad.btnVelocidadDown.isEnabled = !(habilidadesModificadas.velocidad == habilidadesBase.velocidad);
		BotonesHabilidad.btnVelocidadUp.isEnabled = habilidadesModificadas.phabilidad > 0;

	}

	/// <summary>
	/// Reactivar cuando finalice la espera.
	/// </summary>
	void Reactivar()
	{
		aLaEspera = true;
	}

	bool _asignarMostrado;
	bool _asignarUsado;

	/// <summary>
	/// Update is called every frame, if the MonoBehaviour is enabled.
	/// </summary>
	void Update()
	{
		// aLaEspera starts true, so input is ignored until pending player requests finish.
		// Reactivar restarts this wait.
		if (aLaEspera && !DatosJugador.ObtenerDatosJugador().ResolviendoPeticiones)
		{
			aLaEspera = false;
			Reset();
		}
	}

	
	/// <summary>
	/// Guarda los puntos y vuelve a la escena anterior.
	/// </summary>
	private void Aceptar()
	{
		// Controlador is optional; without it the points are applied but nothing is told to close.
		DatosJugador.IncrementarHabilidades(habilidadesModificadas);
		
		if (Controlador != null) {
			Controlador.SendMessage("OnCerrar");
		}

	}
	
	/// <summary>
	/// Resetea los puntos y vuelve a la escena anterior.
	/// </summary>
	private void Cancelar()
	{
		// Reloads from player data, discarding every unconfirmed change.
		Reset();
	}
	
	/// <summary>
	/// Incrementa la cantidad de habilidad en uno y actualiza los componentes.
	/// </summary>
	/// <param name="boton">Controlador del botón.</param>
	/// <param name="label">Etiqueta del que será incrementado.</param>
	/// <returns>Valor a incrementar.</returns>
	private int Aumentar(UIImageButton boton, UILabel label)
	{
		int incremento = 0;

		if (habilidadesModificadas.phabilidad > 0)
		{

			incremento = 1;

			// The auto-repeat amount is capped at the remaining points: 5 requested with 3 left
			// gives 3.
			if (boton.GetComponent<UIButtonAutoRepeat>() != null)
			{
				incremento = boton.GetComponent<UIButtonAutoRepeat>().getCantidad();
				if (incremento > habilidadesModificadas.phabilidad)
				{
					incremento = habilidadesModificadas.phabilidad;
				}
				
				habilidadesModificadas.phabilidad -= incremento;
				CrearEfectoAumento(label, incremento);
			}
			else
			{
				habilidadesModificadas.phabilidad -= 1;
				CrearEfectoAumento(label, 1);
			}

		}

		// Returns 0 when no points remain, so callers add nothing.
		return incremento;
	}

	/// <summary>
	/// Reduce la cantidad de habilidad en uno y actualiza los componentes.
	/// </summary>
	/// <param name="boton">Controlador del botón.</param>
	/// <param name="label">Etiqueta del que será reducido.</param>
	/// <param name="habilidadConcreta">Cantidad de habilidad del personaje.</param>
	/// <param name="habilidadBase">Cantidad de habilidad original del personaje.</param>
	/// <returns>Valor a reducido.</returns>
	private int Reducir(UIImageButton boton, UILabel label, int habilidadConcreta, int habilidadBase)
	{
		int decremento = 0;
		
		if (habilidadConcreta > habilidadBase)
		{
			decremento = 1;

			if (boton.GetComponent<UIButtonAutoRepeat>() != null)
			{
				decremento = boton.GetComponent<UIButtonAutoRepeat>().getCantidad();
				// Capped so the stat stops at base: value 12, base 10, amount 5 gives 2.
				if (habilidadConcreta - decremento <= habilidadBase)
				{
					decremento = habilidadConcreta - habilidadBase;
				}

				habilidadesModificadas.phabilidad += decremento;
				CrearEfectoDisminucion(label, decremento);
			}
			else
			{
				habilidadesModificadas.phabilidad += 1;
				CrearEfectoDisminucion(label, 1);
			}
		}

		return decremento;
	}


	/// <summary>
	/// Inicializa y aplica el efecto de incremento visual.
	/// </summary>
	/// <param name="clon">Original a clonar para producir el efecto.</param>
	/// <param name="cifra">Cantidad incrementada.</param>
	private void CrearEfectoAumento(UILabel clon, int cifra)
	{
		UIEffect.PresetAnimacionSubiendo(clon, "+" + cifra, 30f);
	}
	
	/// <summary>
	/// Inicializa y aplica el efecto de disminución visual.
	/// </summary>
	/// <param name="clon">Original a clonar para producir el efecto.</param>
	/// <param name="cifra">Cantidad disminuida.</param>
	private void CrearEfectoDisminucion(UILabel clon, int cifra)
	{
		UIEffect.PresetAnimacionBajando(clon, "-" + cifra, 30f);
	}
	
	/// <summary>
	/// Incrementa la cantidad de ataque en una unidad.
	/// </summary>
	public void AumentarAtaque()
	{
		// Every button handler ignores input while waiting.
		if(aLaEspera)
			return;

		habilidadesModificadas.ataque += Aumentar(BotonesHabilidad.btnAtaqueUp, lbAtaque);
		ActualizarComponentes();
	}

	/// <summary>
	/// Incrementa la cantidad de defensa en una unidad.
	/// </summary>
	public void AumentarDefensa()
	{
		if (aLaEspera)
			return;

		habilidadesModificadas.defensa += Aumentar(BotonesHabilidad.btnDefensaUp, lbDefensa);
		ActualizarComponentes();
	}
	
	/// <summary>
	/// Incrementa la cantidad de técnica en una unidad.
	/// </summary>
	public void AumentarTecnica()
	{
		if (aLaEspera)
			return;

		habilidadesModificadas.tecnica += Aumentar(BotonesHabilidad.btnTecnicaUp, lbTecnica);
		ActualizarComponentes();
	}
	
	/// <summary>
	/// Incrementa la cantidad de velocidad en una unidad.
	/// </summary>
	public void AumentarVelocidad()
	{
		if (aLaEspera)
			return;

		habilidadesModificadas.velocidad += Aumentar(BotonesHabilidad.btnVelocidadUp, lbVelocidad);
		ActualizarComponentes();
	}
	
	/// <summary>
	/// Disminuye la cantidad de ataque en una unidad.
	/// </summary>
	public void ReducirAtaque()
	{
		if (aLaEspera)
			return;

		habilidadesModificadas.ataque -= Reducir(BotonesHabilidad.btnAtaqueDown, lbAtaque, habilidadesModificadas.ataque, habilidadesBase.ataque);
		ActualizarComponentes();
	}
	
	/// <summary>
	/// Disminuye la cantidad de defensa en una unidad.
	/// </summary>
	public void ReducirDefensa()
	{
		if (aLaEspera)
			return;

		habilidadesModificadas.defensa -= Reducir(BotonesHabilidad.btnDefensaDown, lbDefensa, habilidadesModificadas.defensa, habilidadesBase.defensa);
		ActualizarComponentes();
	}
	
	/// <summary>
	/// Disminuye la cantidad de técnica en una unidad.
	/// </summary>
	public void ReducirTecnica()
	{
		if (aLaEspera)
			return;

		habilidadesModificadas.tecnica -= Reducir(BotonesHabilidad.btnTecnicaDown, lbTecnica, habilidadesModificadas.tecnica, habilidadesBase.tecnica);
		ActualizarComponentes();
	}
	
	/// <summary>
	/// Disminuye la cantidad de velocidad en una unidad.
	/// </summary>
	public void ReducirVelocidad()
	{
		if (aLaEspera)
			return;

		habilidadesModificadas.velocidad -= Reducir(BotonesHabilidad.btnVelocidadDown, lbVelocidad, habilidadesModificadas.velocidad, habilidadesBase.velocidad);
		ActualizarComponentes();
	}

	private void OnAsignar()
	{
		if (aLaEspera)
			return;

		if (habilidadesModificadas.phabilidad > 0)
		{
			// Each positive component of the returned distribution is added, then the remaining
			// points are set to zero.
			Jugador_Habilidades hab = DatosJugador.GetAutoHabilidades(habilidadesModificadas.phabilidad, habilidadesModificadas.energia);

			if (hab.ataque > 0)
			{
				habilidadesModificadas.ataque += hab.ataque;
				CrearEfectoAumento(lbAtaque, hab.ataque);
			}

			if (hab.defensa > 0)
			{
				habilidadesModificadas.defensa += hab.defensa;
				CrearEfectoAumento(lbDefensa, hab.defensa);
			}

			if (hab.velocidad > 0)
			{
				habilidadesModificadas.velocidad += hab.velocidad;
				CrearEfectoAumento(lbVelocidad, hab.velocidad);
			}

			if (hab.tecnica > 0)
			{
				habilidadesModificadas.tecnica += hab.tecnica;
				CrearEfectoAumento(lbTecnica, hab.tecnica);
			}

			if (!_asignarUsado)
			{
				_asignarUsado = true;
				// Sent with the points left before they are zeroed below, so it must stay above
				// that line.
				GA.API.Design.NewEvent("AutoAsignacion:Usada", habilidadesModificadas.phabilidad);
			}

			habilidadesModificadas.phabilidad = 0;
		}

		ActualizarComponentes();
	}
}
