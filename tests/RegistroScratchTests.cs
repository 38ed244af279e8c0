using System.IO;
using UnityEngine;
using Xunit;
public class RegistroScratchTests : PruebaJuego
{
	[Fact]
	public void Scratch()
	{
		Arrancar();
		Orden("pulsar OnClick btnRetos");
		Esperar(() => Escena == "Retos" && Estado == "GUIRetos");
		var oferta = (Newtonsoft.Json.Linq.JObject)Servidor.Estado["ofertasiniciales"][2].DeepClone();
		Servidor.Estado["liga"]["ofertaspendientes"] = new Newtonsoft.Json.Linq.JArray(oferta);
		Orden("pulsar GoLigas");
		Orden("esperar 3");
		File.WriteAllText("/tmp/reg/s.txt", Orden("ver"));
	}
}
