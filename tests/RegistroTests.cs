// Pruebas del registro: entrada con cuenta PRINOTRA, creación del jugador desde un dispositivo nuevo hasta Home.
using System.IO;
using UnityEngine;
using Xunit;

public class RegistroTests : PruebaJuego
{
	[Fact]
	public void Explorar()
	{
		Servidor.Estado["cuentaParaTodos"] = false;
		Arrancar();
		File.WriteAllText("/tmp/reg/1.txt", Orden("ver"));
		File.AppendAllText("/tmp/reg/1.txt", "\n----\n" + Orden("pulsar OnCrearPersonaje") + "\n" + Orden("esperar 3") + "\n" + Orden("ver"));
	}
}
