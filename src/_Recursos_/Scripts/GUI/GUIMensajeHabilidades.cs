// La ventana de habilidades de la cola de mensajes (TiposPanelesMensajes.Habilidades).
using UnityEngine;

/// <summary>
/// Ventana con el resumen de las habilidades del jugador con lo que lleva puesto. La encola
/// ColaMensajes.EncolarMensajeHabilidades al comprar o ponerse objetos (vestuario, packs) y desde el botón de
/// habilidades de la barra de recursos; se cierra con aceptar.
/// </summary>
public class GUIMensajeHabilidades : GUIPanelesFront
{
	/// <summary>Resumen de habilidades (ataque, defensa, técnica, velocidad y la suma) que se actualiza al abrir.</summary>
	public ResumenHabilidades resumenHabilidades;

	/// <summary>
	/// The summary is refreshed each time the window is set up, so it matches what is worn when it
	/// opens.
	/// </summary>
	protected override void ConfigurarWidgets(MensajeGUI mensaje)
	{
		base.ConfigurarWidgets(mensaje);
		resumenHabilidades.Actualizar();
	}

	/// <summary>
	/// Accepting only closes the window.
	/// </summary>
	public void OnAceptar()
	{
		OnCerrar();
	}
}
