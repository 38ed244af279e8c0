/*
 * Routes a click on a resource-bar entry either to a queued message or to a scene load, depending
 * on opcion. Energy and tickets offer a refill only when they are below their maximum. When they
 * are full, the click opens Propiedades instead.
 */
using UnityEngine;

public class BottonBarraRecursosBehavior : MonoBehaviour
{
	public EOpcionesBarraRecursos opcion;
	
	void Start()
	{
	}
	
	void OnClick()
	{
		switch(opcion)
		{
		case EOpcionesBarraRecursos.Dinero:
			ColaMensajes.EncolarMensajeTiendaDinero();
			break;
			
		case EOpcionesBarraRecursos.Escudos:
			ColaMensajes.EncolarMensajeTiendaEscudos();
			break;
			
		case EOpcionesBarraRecursos.Energia:
			// When current energy equals or exceeds the maximum, the click opens Propiedades.
			if (DatosJugador.Jugador.recursos.energiaactual < DatosJugador.Jugador.recursos.energia)
			{
				ColaMensajes.EncolarMensajeRecargaEnergia();
			}
			else
			{
				StateManager.Instance.LoadLevel("Propiedades");
			}
			break;
			
		case EOpcionesBarraRecursos.Tickets:
			if (DatosJugador.Jugador.recursos.ticketsactual < DatosJugador.Jugador.recursos.ticketsmaxima)
			{
				ColaMensajes.EncolarMensajeRecargaTickets();
			}
			else
			{
				StateManager.Instance.LoadLevel("Propiedades");
			}
			break;
			
		case EOpcionesBarraRecursos.AbrirHabilidades:
			ColaMensajes.EncolarMensajeHabilidades();
			break;
			
		case EOpcionesBarraRecursos.AbrirSubidaNvl:
            Jugador_Recursos.NewObjects newObjects = new Jugador_Recursos.NewObjects();
            newObjects.camiseta = true;
			// Queues a level-up message with the fixed argument 666 and a NewObjects whose
			// camiseta is set to true.
			ColaMensajes.EncolarMensajeSubidaNvl(666, newObjects);
			break;
		}
	}
};
