// Oferta especial que el servidor puede mandar en cualquier respuesta.

/// <summary>
/// Oferta especial para el jugador (en RespuestaBase.ofertaespecial): un mensaje con título y texto, de qué tipo es
/// (escudos, dinero, energía, tickets) y hasta cuándo dura.
/// </summary>
public class OfertaEspecial
{
	public string titulo;
	public string mensaje;
	/// <summary>
	/// Nullable: an offer may be only a message, with no section to open.
	/// </summary>
	public EErroresEspeciales? tipoespecial;
	/// <summary>Fin de la oferta (se guarda en los recursos del jugador).</summary>
	public long tiempo;

	/// <summary>
	/// Respuesta al mensaje de la oferta: si se acepta, se abre la sección de la tienda o de recarga que corresponde.
	/// </summary>
	public void OnCambiarSeccion(bool aceptado)
	{
		// A declined offer, or one with no tipoespecial, opens nothing.
		if (!aceptado || !tipoespecial.HasValue)
		{
			return;
		}
		// Values outside the four known cases queue nothing.
		switch (tipoespecial.Value)
		{
			case EErroresEspeciales.Mensaje_Escudos:
				ColaMensajes.EncolarMensajeTiendaEscudos();
				break;
			case EErroresEspeciales.Mensaje_Cash:
				ColaMensajes.EncolarMensajeTiendaDinero();
				break;
			case EErroresEspeciales.Mensaje_Energia:
				ColaMensajes.EncolarMensajeRecargaEnergia();
				break;
			case EErroresEspeciales.Mensaje_Tickets:
				ColaMensajes.EncolarMensajeRecargaTickets();
				break;
		}
	}
}
