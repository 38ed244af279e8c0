// Pruebas de los mensajes emergentes: la cola de mensajes (ColaMensajes) que el StateManager saca a los paneles de
// pantalla completa, cada tipo de mensaje con sus botones, la pantalla de carga y las pantallas de error.
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class PopupsTests : PruebaJuego
{
	[Fact]
	public void Explorar()
	{
		Servidor.Estado["dailybonus"]["ultimo"] = System.DateTimeOffset.UtcNow.ToUnixTimeSeconds();
		Arrancar();
		Esperar(() => Estado == "GUIPrincipal");
		EngineHost.Run(1f);
		System.Console.WriteLine("MOSTRANDO " + StateManager.BuscarPanelesFullscreen().IsMostrandoMensaje());
		System.IO.File.WriteAllText("/tmp/popups/ver0.txt", Orden("ver"));
		bool? r = null;
		ColaMensajes.EncolarMensajeConfirmacion("Título", "Cuerpo", (a) => r = a);
		EngineHost.Run(1f);
		System.IO.File.WriteAllText("/tmp/popups/ver1.txt", Orden("ver"));
	}
}
