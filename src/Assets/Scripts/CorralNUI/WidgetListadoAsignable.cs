/*
 * Shows one job slot in a career list: its type icon, an optional type label, a background tint
 * per job type and locked or unlocked colors. Activar fills the slot from a dragged job or an
 * assigned job. Desactivar and Bloquear free it, and bloqueado tracks the last lock state set.
 */
using UnityEngine;
using System;

[Serializable]
public class WidgetListadoAsignable : MonoBehaviour 
{
	public GameObject goRaiz;
	public UISprite spFondoBloqueado;
	public UISprite spFondo;
	public UISprite spIcono;

	public UISprite setupFondo;
	public UISprite setupFondoBorrar;
	public UISprite setupXBorrar;
	public Carrera.TiposTrabajo tipo;

	//Modo resultados
	[HideInInspector]
	public bool bloqueado;

	//Operativo pantalla carrera
	public bool ListaActuales;
	public UISprite spFondoIzdo;
	public UISprite spIconoCompletacion;
	public GameObject goMarcaActual;

	public Color cCompleto;
	public Color cNoCompleto;
	public Color cBloqueado;
	public Color cDesbloqueado;

	public UIBloqueRecompensas recompensasObtenidas;
	public UILabel lbTipo;

	[HideInInspector]
	public bool libre = true;
	
	/// <summary>
	/// Fills the slot from a dragged job, takes it (libre false) and marks it unlocked.
	/// </summary>
	public void Activar(TrabajoDrag trabajo)
	{
		NGUITools.SetActive(goRaiz, true);
		
		tipo = trabajo.tipo;

		spIcono.spriteName = trabajo.spIcono.spriteName;
		libre = false;

		if(lbTipo != null) lbTipo.text = I18N.GetString("carrera_tipo_" + Carrera.GetTipoString(trabajo.tipo)).ToUpper();

		if(spFondo != null)
		{
			SetColorSegunTipo();
		}

		SetDesbloqueo(true);
	}

	public void Activar(TrabajoCarreraAsignado trabajo, bool actual = false)
	{
		// Activa un slot para todos los trabajos del día que NO están bloqueados.
		NGUITools.SetActive(goRaiz, true);

		tipo = trabajo.tipo;

		// Icono de la cabecera con la info del tipo de trabajo
		spIcono.spriteName = "ico-" + Carrera.GetTipoString(tipo);

		libre = false;
			
		// Lists of current jobs show completion: finished jobs hide the tinted background, get the
		// complete color and icon, and show the marker when actual is true and recompensas for the
		// job.
		if(ListaActuales)
		{
			if(!trabajo.terminado) 
			{
				NGUITools.SetActive(spFondo.gameObject, true);
				SetColorSegunTipo();
			}
			else
			{
				NGUITools.SetActive(spFondo.gameObject, false);
			}
			spFondoIzdo.color = trabajo.terminado ? cCompleto : cNoCompleto;
			spIconoCompletacion.spriteName = trabajo.terminado ? "ico-completado" : "ico-bloqueado";
			NGUITools.SetActive(goMarcaActual, actual);
			recompensasObtenidas.Configurar(trabajo.recompensa, true);
		}
		else if(spFondo != null)
		{
			SetColorSegunTipo();
		}
		
		SetDesbloqueo(true);
	}

	public void Desactivar()
	{
		SetDesbloqueo(true);
		
		NGUITools.SetActive(goRaiz, false);
		
		libre = true;
	}
	
	/// <summary>
	/// Frees the slot and marks it locked. Lists that are not current-job lists show it again at
	/// the end as a locked placeholder: the icon is swapped and moved onto the locked background,
	/// and the setup sprites are hidden.
	/// </summary>
	public void Bloquear()
	{
		NGUITools.SetActive(goRaiz, false);
		SetDesbloqueo(false);

		libre = true;
		
		if(!ListaActuales)
		{
			if(spIcono != null) 
			{
				spIcono.spriteName = "ico-bloqueado";
				if(spFondoBloqueado != null)
				{
					spIcono.transform.position = spFondoBloqueado.transform.position;
				}
			}
			if(setupFondo != null) 
			{
				setupFondo.gameObject.SetActive(false);
			}
			if(setupFondoBorrar != null) 
			{
				setupFondoBorrar.gameObject.SetActive(false);
			}
			if(setupXBorrar != null) 
			{
				setupXBorrar.gameObject.SetActive(false);
			}
			if(goRaiz != null) goRaiz.SetActive(true);
		}
	}

	//Helpers
	private void SetColorSegunTipo()
	{
		// Types not listed keep white.
		Color cFinal = Color.white;

		switch(tipo)
		{
			case Carrera.TiposTrabajo.descanso:
				cFinal = new Color(0.015f, 77/255f, 98/255f);
				break;
			case Carrera.TiposTrabajo.entrenar:
				cFinal = new Color(15/255f, 98/255f, 124/255f);
				break;
			case Carrera.TiposTrabajo.equipo:
				cFinal = new Color(13/255f, 157/255f, 201/255f);
				break;
			case Carrera.TiposTrabajo.medios:
				cFinal = new Color(18/255f, 128/255f, 162/255f);
				break;
			case Carrera.TiposTrabajo.jackpot:
				cFinal = new Color(24/255f, 193/255f, 244/255f);
				break;
		}
		
		spFondo.color = cFinal;
	}

	/// <summary>
	/// Also updates bloqueado, the public flag read in results mode.
	/// </summary>
	private void SetDesbloqueo(bool desbloq)
	{
		if(spFondoBloqueado != null)
		{
			spFondoBloqueado.color = desbloq ? cDesbloqueado : cBloqueado;
		}
		bloqueado = !desbloq;
	}
}
