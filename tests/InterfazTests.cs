// Los tweens y ayudas de interfaz del propio juego (UtilidadesNGUI.PlayAllTweens, TweenPanelAlpha) tal como los usa
// una ventana emergente (GUIPanelesFront): entra al mostrarse un mensaje y sale al cerrarla.
using UnityEngine;
using Xunit;

public class InterfazTests : PruebaJuego
{
	[Fact]
	public void LaVentanaEntraYSaleConLosTweensDeSuPanel()
	{
		Servidor.Estado["dailybonus"]["ultimo"] = System.DateTimeOffset.UtcNow.ToUnixTimeSeconds();
		Arrancar();
		EngineHost.Run(1f);
		GUIMensajeBasico basico = Buscar<GUIMensajeBasico>();
		Assert.False(basico.pMain.gameObject.activeSelf);

		ColaMensajes.EncolarMensajeBasico("Aviso", "Hola, leyenda");
		Esperar(() => basico.pMain.gameObject.activeSelf);
		UIPanelAlpha alfa = basico.pMain.GetComponentInChildren<UIPanelAlpha>();
		EngineHost.Run(0.1f);
		Assert.InRange(alfa.alpha, 0.05f, 0.95f);
		Assert.True(basico.pMain.transform.localScale.x < 1f);

		EngineHost.Run(0.3f);
		Assert.Equal(1f, alfa.alpha);
		Assert.Equal(Vector3.one, basico.pMain.transform.localScale);
		Assert.Contains("Hola, leyenda", Orden("ver"));

		basico.OnAceptar();
		EngineHost.Run(0.1f);
		Assert.True(basico.pMain.gameObject.activeSelf);
		EngineHost.Run(0.3f);
		Assert.False(basico.pMain.gameObject.activeSelf);
		Assert.Equal(0f, alfa.alpha);
	}
}
