// Los tweens y ayudas de interfaz del propio juego (UtilidadesNGUI.PlayAllTweens, TweenPanelAlpha) tal como los usa
// una ventana emergente (GUIPanelesFront): entra al mostrarse un mensaje y sale al cerrarla.
using Xunit;

public class InterfazTests : PruebaJuego
{
	[Fact]
	public void LaVentanaEntraYSaleConLosTweensDeSuPanel()
	{
		// Marks today's bonus as taken so the home opens without the calendar in front.
		Servidor.Estado["dailybonus"]["ultimo"] = System.DateTimeOffset.UtcNow.ToUnixTimeSeconds();
		Arrancar();
		ColaMensajes.EncolarMensajeBasico("Aviso", "Hola, leyenda");
		Esperar(() => Orden("ver").Contains("Hola, leyenda"));
		Orden("pulsar OnAceptar MensajeBasico");
		// pMain disappearing marks the window as closed once its exit tweens end.
		Esperar(() => Example.Consola.Buscar("MensajeBasico/pMain") == null);
	}
}
