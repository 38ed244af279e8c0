/*
 * Shows in one popup what the player just obtained: a bought or crafted item, a crafted material,
 * a sold item, several materials, a fan prize, a received or completed mission, or a generic
 * reward. ConfigurarWidgets first resets every optional widget, then fills the title, text, icon
 * and reward block according to tipoElementoRecibido. Which buttons appear depends on whether the
 * message carries a callback, and for missions also on the mission type and its novolverhome flag.
 * OnAceptar and OnCancelar close the popup and pass true or false to the callback.
 */
using UnityEngine;
using System.Collections.Generic;

public class GUIMensajeObtencion : GUIPanelesFront
{
	#region Completado

	public WidgetsMensajeObtencion widgets;
	public GameObject btnCancelar;
	public GameObject btnAceptar;
	public AudioClip sndMisionCompletada;
	public GameObject btnsAlternativosMisiones;

	#endregion

	protected override void ConfigurarWidgets (MensajeGUI msg)
	{
		base.ConfigurarWidgets(msg);

		// The cast throws InvalidCastException if the popup is opened with a message that is not a
		// MensajeGUIObtencion.
		MensajeGUIObtencion mensaje = (MensajeGUIObtencion)msg;

		// Reset shared by all branches, so nothing from the previous message remains: increments
		// hidden, reward block emptied, manager art hidden, Cancel shown only with a callback,
		// mission buttons hidden and Aceptar shown.
		OcultarIncrementos ();
		OcultarRecompensas ();
		NGUITools.SetActive (widgets.goElementosManager, false);

		NGUITools.SetActive (btnCancelar, mensaje.callback != null);
		NGUITools.SetActive (btnsAlternativosMisiones, false);
		NGUITools.SetActive (btnAceptar, true);

		if (mensaje.tipoElementoRecibido == TiposElementosObtenibles.ItemIndividual)
		{
			// A purchase hides Cancel regardless of the callback; a crafted item keeps the reset
			// state.
			if (mensaje.comprado)
			{
				widgets.lbTitulo.text = string.Format (I18N.GetString ("compradoitemexitotitulo"), mensaje.itemRecibido.nombre);
				widgets.lbMensaje.text = string.Format (I18N.GetString ("compradoitemexitodescripcion"), mensaje.itemRecibido.nombre);
				NGUITools.SetActive (btnCancelar, false);
			}
			else
			{
				widgets.lbTitulo.text = string.Format (I18N.GetString ("fabricadoitemexitotitulo"), mensaje.itemRecibido.nombre);
				widgets.lbMensaje.text = string.Format (I18N.GetString ("fabricadoitemexitodescripcion"), mensaje.itemRecibido.nombre);
			}
			CargarIncrementos (mensaje.itemRecibido);
			if (mensaje.itemRecibido.imagen != null)
			{
				widgets.spIconoItem.LoadTexture (Config.CDN,mensaje.itemRecibido.imagen);
			}
		}
		else if (mensaje.tipoElementoRecibido == TiposElementosObtenibles.MaterialIndividual)
		{
			widgets.lbTitulo.text = string.Format (I18N.GetString("fabricadomaterialexitotitulo"), mensaje.materialObtenido.nombreResultado);
			widgets.lbMensaje.text = string.Format (I18N.GetString("fabricadomaterialexitodescripcion"), mensaje.materialObtenido.nombreResultado);
			if (mensaje.materialObtenido.imagen != null)
			{
				widgets.spIconoItem.LoadTexture (Config.CDN,mensaje.materialObtenido.imagen);
			}
		}
		else if (mensaje.tipoElementoRecibido == TiposElementosObtenibles.ItemCashVender)
		{
			// The localized jugador_itemvendido texts, formatted with the item name, are used only
			// when the message brings no title or text of its own.
			ErrorRedBase msj = Config.Localizacion.GetMensaje ("jugador_itemvendido");
			if (string.IsNullOrEmpty (mensaje.titulo))
			{
				widgets.lbTitulo.text = string.Format (msj.titulo, mensaje.itemRecibido.nombre).ToUpper ();
			}
			else
			{
				widgets.lbTitulo.text = mensaje.titulo;
			}

			if (string.IsNullOrEmpty (mensaje.mensaje))
			{
				widgets.lbMensaje.text = string.Format (msj.mensaje, mensaje.itemRecibido.nombre);
			}
			else
			{
				widgets.lbMensaje.text = mensaje.mensaje;
			}

			// The item's price goes into the second argument of Configurar, the creditos slot in
			// the order used for mission rewards.
			widgets.widgetsRecompensas.Configurar (0,mensaje.itemRecibido.precio,0,0,0,null,null);

			// Takes the icon from the item image, or else from the message's IconoRemoto path.
			if (mensaje.itemRecibido != null && mensaje.itemRecibido.imagen != null)
			{
				widgets.spIconoItem.LoadTexture (Config.CDN,mensaje.itemRecibido.imagen);
			}else if (mensaje.IconoRemoto != null)
			{
				widgets.spIconoItem.LoadTexture (Config.CDN,mensaje.IconoRemoto);
			}
		}
        else if (mensaje.tipoElementoRecibido == TiposElementosObtenibles.VariosMateriales)
        {
            // Title and text are taken verbatim from the message.
            widgets.lbTitulo.text = mensaje.titulo;
            widgets.lbMensaje.text = mensaje.mensaje;

            CargarMateriales(mensaje.materialesRecibidos);
            
            if (mensaje.itemRecibido != null && mensaje.itemRecibido.imagen != null)
            {
                widgets.spIconoItem.LoadTexture(Config.CDN, mensaje.itemRecibido.imagen);
            }
            else if (mensaje.IconoRemoto != null)
            {
                widgets.spIconoItem.LoadTexture(Config.CDN, mensaje.IconoRemoto);
            }
        }
        else if (mensaje.tipoElementoRecibido == TiposElementosObtenibles.PremioPorFans)
        {
            widgets.lbTitulo.text = string.Format(I18N.GetString("obtenidopremioporfanstitulo"), mensaje.premioFans.descripcion);
            widgets.lbMensaje.text = string.Format(I18N.GetString("obtenidopremioporfansdescripcion"), mensaje.premioFans.descripcion);

            CargarIncrementos(mensaje.itemRecibido);
            if (mensaje.premioFans.imagen != null)
            {
                widgets.spIconoItem.LoadTexture(Config.CDN, mensaje.premioFans.imagen);
            }
        }
		else if (mensaje.tipoElementoRecibido == TiposElementosObtenibles.MisionRecibida || mensaje.tipoElementoRecibido== TiposElementosObtenibles.MisionCompletada)
		{
			widgets.lbTitulo.text = mensaje.mision.titulo;
			widgets.lbMensaje.text = mensaje.mision.texto;

			NGUITools.SetActive (widgets.goElementosManager, true);
			// The manager art differs between receiving and completing a mission.
			widgets.spIconoManager.LoadTexture (Config.CDN,mensaje.tipoElementoRecibido == TiposElementosObtenibles.MisionRecibida? Config.Imagenes.managerrecibemision : Config.Imagenes.managerterminamision);


			if (mensaje.mision.recompensa != null)
			{
				widgets.widgetsRecompensas.Configurar (mensaje.mision.recompensa.escudos,mensaje.mision.recompensa.creditos,mensaje.mision.recompensa.fama,mensaje.mision.recompensa.tickets,mensaje.mision.recompensa.energia,mensaje.mision.recompensa.objetos,mensaje.mision.recompensa.materiales);
			}
             
			// For a received mission, or a completed one with novolverhome false, a callback swaps
			// Aceptar for the alternative mission buttons, while no callback hides Cancel. A
			// completed mission with novolverhome true always hides Cancel.
			if (mensaje.tipoElementoRecibido == TiposElementosObtenibles.MisionRecibida || !mensaje.mision.novolverhome )
			{

				if (mensaje.callback != null)
				{
					NGUITools.SetActive (btnsAlternativosMisiones, true);
					NGUITools.SetActive (btnAceptar, false);

				}
				else
				{
					NGUITools.SetActive (btnCancelar, false);
				}
				
			}
			else
			{
				NGUITools.SetActive (btnCancelar, false);
			}

			// The sound plays only on completion, and only if a clip is assigned.
			if (sndMisionCompletada != null && mensaje.tipoElementoRecibido == TiposElementosObtenibles.MisionCompletada)
			{
				NGUITools.PlaySound (sndMisionCompletada);
			}
		}
		else if (mensaje.tipoElementoRecibido == TiposElementosObtenibles.Otros)
		{
			widgets.lbTitulo.text =mensaje.titulo;
			widgets.lbMensaje.text = mensaje.mensaje;
            
			if (mensaje.recompensa != null)
			{
                widgets.widgetsRecompensas.Configurar(mensaje.recompensa.escudos, mensaje.recompensa.creditos, mensaje.recompensa.fama, mensaje.recompensa.tickets, mensaje.recompensa.energia, mensaje.recompensa.objetos, mensaje.recompensa.materiales);
			}
			// The remote path takes priority over the dictionary key.
			if (mensaje.IconoRemoto != null)
			{
				widgets.spIconoItem.LoadTexture (Config.CDN,mensaje.IconoRemoto);
			}else if (!string.IsNullOrEmpty (mensaje.DictIconoRemoto))
			{
				widgets.spIconoItem.LoadFromDictionary (mensaje.DictIconoRemoto);
			}
		}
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

    /// <summary>
    /// Fills only the materials argument; the zeros and null clear escudos, creditos, fama,
    /// tickets, energia and objetos.
    /// </summary>
    void CargarMateriales(List<MaterialInventario> materialesRecibidos)
    {
        widgets.widgetsRecompensas.Configurar(0, 0, 0, 0, 0, null, materialesRecibidos);
    }

    /// <summary>
    /// Every argument is zero or null, so the reward block shows nothing until a branch fills it.
    /// </summary>
    void OcultarRecompensas()
    {
        widgets.widgetsRecompensas.Configurar(0, 0, 0, 0, 0, null, null);
    }

	/// <summary>
	/// The callback runs only after OnCerrar has returned, receiving true here and false from
	/// OnCancelar.
	/// </summary>
	public void OnAceptar ()
	{
		OnCerrar ();
		if (mensajeActual.callback != null)
		{
			mensajeActual.callback (true);
		}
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
public class WidgetsMensajeObtencion
{
	public UILabel lbMensaje;
	public UILabel lbTitulo;
	public UIRemoteTexture spIconoItem;
	public UIRemoteTexture spIconoManager;
	public GameObject goElementosManager;


	public WidgetsElementosBasico Incremento1;
	public WidgetsElementosBasico Incremento2;
	public WidgetsElementosBasico Incremento3;

    public UIBloqueRecompensas widgetsRecompensas;
}
