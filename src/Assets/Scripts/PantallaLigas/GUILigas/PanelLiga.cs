using UnityEngine;

/// <summary>
/// Script virtual con los comportamientos necesarios para mostrar un panel de informacion de Liga
/// </summary>
public abstract class PanelLiga : MonoBehaviour 
{
	protected GUILigas Controlador;
	protected Liga ligaActual;

	abstract public void Actualizar();
	abstract public void ConfigurarBotonJugar(BotonJugarLiga btnJugar);

	/// <summary>
	/// Stores the league and controller that subclasses read; an override should call this base so
	/// both fields are set before Actualizar runs.
	/// </summary>
	virtual public void Asignar(Liga liga, GUILigas ctrl)
	{
		ligaActual = liga;
		Controlador = ctrl;
	}

	virtual public void OnJugar()
	{
	}

}
