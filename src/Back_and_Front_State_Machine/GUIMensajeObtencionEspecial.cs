/*
 * Shows an obtained or upgraded item with an animated effect spawned from a prefab, and reveals
 * the text window only when the entry animation ends. The effect reports back by method name: a
 * loaded texture triggers TexturaLista, which starts the entry animation. The end of that
 * animation triggers FinAnimacionEntrada, which shows the window and Aceptar and starts the loop.
 * Accepting switches the end handler to FinAnimacionSalida, plays the exit animation, closes the
 * popup and runs the callback.
 */
using UnityEngine;

public class GUIMensajeObtencionEspecial : GUIPanelesFront
{
	#region Completado

	public WidgetsMensajeObtencionEspecial widgets;
	public GameObject btnAceptar;
	public GameObject PrefabEfectoObjeto;
	private EfectoObjetoObtenido goEfectoObjeto;
	public GameObject ventana;

	#endregion

	protected override void ConfigurarWidgets (MensajeGUI msg)
	{
		base.ConfigurarWidgets (msg);

		MensajeGUIObtencion mensaje = (MensajeGUIObtencion)msg;


		OcultarIncrementos ();

		// The window stays hidden until FinAnimacionEntrada.
		NGUITools.SetActive (ventana, false);

		// Destroys any effect left from a previous message, so only one exists at a time.
		if (goEfectoObjeto != null) Destroy (goEfectoObjeto.gameObject);

		GameObject goEfecto = NGUITools.AddChild (pMain.gameObject, PrefabEfectoObjeto);
		goEfectoObjeto = goEfecto.GetComponent<EfectoObjetoObtenido> ();
		// The handlers are named by strings, so renaming TexturaLista or FinAnimacionEntrada means
		// changing these strings too.
		goEfectoObjeto.receptorEventosFinAnimacion = this.gameObject;
		goEfectoObjeto.llamarAlTerminarAnimacion = "FinAnimacionEntrada";

		goEfectoObjeto.receptorEventosTextura = this.gameObject;
		goEfectoObjeto.llamarAlTerminarTextura = "TexturaLista";

		if (mensaje.tipoElementoRecibido == TiposElementosObtenibles.ItemIndividual)
		{
			if (mensaje.itemRecibido.imagen != null)
			{
				goEfectoObjeto.LoadTexture (Config.CDN,mensaje.itemRecibido.imagen);
			}

			if (mensaje.comprado)
			{
				widgets.lbTitulo.text = string.Format (I18N.GetString ("compradoitemexitotitulo"), mensaje.itemRecibido.nombre);
				widgets.lbMensaje.text = string.Format (I18N.GetString ("compradoitemexitodescripcion"), mensaje.itemRecibido.nombre);
			}
			else
			{
				widgets.lbTitulo.text = string.Format (I18N.GetString ("fabricadoitemexitotitulo"), mensaje.itemRecibido.nombre);
				widgets.lbMensaje.text = string.Format (I18N.GetString ("fabricadoitemexitodescripcion"), mensaje.itemRecibido.nombre);
			}

			CargarIncrementos (mensaje.itemRecibido);
		}

		// Only ItemIndividual and ItemMejorado set the labels and start a texture load.
		if (mensaje.tipoElementoRecibido == TiposElementosObtenibles.ItemMejorado)
		{
			if (mensaje.itemRecibido.imagen != null)
			{
				goEfectoObjeto.LoadTexture (Config.CDN,mensaje.itemRecibido.imagen);
			}

			widgets.lbTitulo.text = string.Format (I18N.GetString ("tienda_mejorarealizada"), mensaje.itemRecibido.nombre);
			// The text key is tienda_mejorarealizada followed by the string form of the item's
			// GetCategoria result.
			widgets.lbMensaje.text = I18N.GetString ("tienda_mejorarealizada" + mensaje.itemRecibido.GetCategoria ().ToString ());

			CargarIncrementos (mensaje.itemRecibido);
		}
			

		
	}

	public void TexturaLista ()
	{

		goEfectoObjeto.PlayEntrada ();
	}

	public void FinAnimacionEntrada ()
	{
		NGUITools.SetActive (btnAceptar, true);
		NGUITools.SetActive (ventana, true);
		goEfectoObjeto.PlayBucle ();
	}
	
	

	void CargarIncrementos (Item itemRecibido)
	{
		NGUITools.SetActive (widgets.Incremento1.goElemento, false);
		NGUITools.SetActive (widgets.Incremento2.goElemento, false);
		NGUITools.SetActive (widgets.Incremento3.goElemento, false);
	}
	
	void OcultarIncrementos ()
	{
		NGUITools.SetActive (widgets.Incremento1.goElemento, false);
		NGUITools.SetActive (widgets.Incremento2.goElemento, false);
		NGUITools.SetActive (widgets.Incremento3.goElemento, false);
	}

	public void OnAceptar ()
	{
		// Redirecting the end-of-animation call keeps the exit animation's end from reaching
		// FinAnimacionEntrada, which would show the window again.
		goEfectoObjeto.llamarAlTerminarAnimacion = "FinAnimacionSalida";
		goEfectoObjeto.PlaySalida ();
		OnCerrar ();
		if (mensajeActual.callback != null)
		{
			mensajeActual.callback (true);
		}
	}

	public void FinAnimacionSalida ()
	{
	}

	public void OnCancelar ()
	{
		OnCerrar ();
		if (mensajeActual.callback != null)
		{
			mensajeActual.callback (false);
		}
	}

}

/// <summary>
/// Serializable so the widget references can be assigned in the Unity inspector.
/// </summary>
[System.Serializable]
public class WidgetsMensajeObtencionEspecial
{
	public UILabel lbMensaje;
	public UILabel lbTitulo;

	public WidgetsElementosBasico Incremento1;
	public WidgetsElementosBasico Incremento2;
	public WidgetsElementosBasico Incremento3;
}
