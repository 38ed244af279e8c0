/*
 * Promo code screen: OnAceptar swaps the input panel for a waiting panel and sends the code
 * through UtilidadesRedCupones.CanjearCupon. CodigoEnviado then restores the panels and shows
 * either the reward or the error.
 */
using UnityEngine;

public class GUICodigosPromocionales : GUIEstadoBase
{
	public UIInput inCodigo;
	public GameObject PanelCodigo;
	public GameObject PanelEspera;
	
	public override void BeginState()
	{
		base.BeginState();
		
		Reset();
	}
	
	/// <summary>
	/// Returns the screen to code entry with an empty box.
	/// </summary>
	void Reset()
	{
		NGUITools.SetActive(this.PanelCodigo, true);
		NGUITools.SetActive(this.PanelEspera, false);

		inCodigo.text = string.Empty;
	}
	
	public void OnVolver()
	{
		StateManager.Instance.currentState = "GUIOpciones";
	}
	
	public void OnAceptar()
	{
		if(!string.IsNullOrEmpty(inCodigo.text))
		{
			NGUITools.SetActive(this.PanelCodigo, false);
			NGUITools.SetActive(this.PanelEspera, true);

			StartCoroutine(UtilidadesRedCupones.CanjearCupon(inCodigo.text, CodigoEnviado) );
		}
	}
	
	public void CodigoEnviado(ErrorRedBase error, RecompensaMision recompensa)
	{
		NGUITools.SetActive(this.PanelCodigo, true);
		NGUITools.SetActive(this.PanelEspera, false);
		
		// Only success clears the input, so a rejected code stays for editing. Analytics record a
		// valid code and each positive shield or credit amount.
		if(error.isOK)
		{
			ColaMensajes.EncolarMensajeObtencionesRecompensasGenerico(recompensa, error.titulo, error.mensaje, null, error.imagen);
			
			// GameAnalytics
			GA.API.Design.NewEvent("CodigoPromoValido");
			
			if(recompensa.escudos > 0)
				GA.API.Design.NewEvent("EscudosGanados:CodigoPromo", recompensa.escudos);
			if(recompensa.creditos > 0)
				GA.API.Design.NewEvent("DineroGanado:CodigoPromo", recompensa.creditos);
			
			Reset();
		}
		else
		{
			ColaMensajes.EncolarMensajeBasico(error.mensaje);
		}
	}
}
