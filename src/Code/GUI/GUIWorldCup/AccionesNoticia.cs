/*
 * Handles a click on a news item or ad banner: a banner opens its link and takes priority, while a
 * news item either navigates inside the game or opens its link.
 */
using UnityEngine;
using PRINOTRA;

public class AccionesNoticia : MonoBehaviour
{
	public NoticiaNews NoticiaAsociada;
	public BannerPublicidadNoticias BannerAsociado;
	
	/// <summary>
	/// A news item with a seccion first stores any subseccionextra. If that level is already
	/// loaded, the replaced subsection becomes the current state; otherwise it is saved as the
	/// initial state and the level is loaded. Either way the subsection field is overwritten with
	/// its replacement.
	/// </summary>
	public void OnClick()
	{
		if(BannerAsociado != null)
		{
			if(!string.IsNullOrEmpty(BannerAsociado.enlace))
			{
				Application.OpenURL(BannerAsociado.enlace);
			}
		}
		else if(NoticiaAsociada != null)
		{
			if(!string.IsNullOrEmpty(NoticiaAsociada.seccion))
			{
				if(!string.IsNullOrEmpty(NoticiaAsociada.subseccionextra))
				{
					PlayerPrefs.SetString("redireccion_extra", NoticiaAsociada.subseccionextra);
				}
				if(StateManager.loadedLevelName == NoticiaAsociada.seccion) // Same section
				{
					NoticiaAsociada.subseccion = LinkSeccion.GetReplacedSubsection(NoticiaAsociada.subseccion);
					if(!string.IsNullOrEmpty(NoticiaAsociada.subseccion))
						StateManager.Instance.currentState = NoticiaAsociada.subseccion;
				}
				else // go by state
				{
					NoticiaAsociada.subseccion = LinkSeccion.GetReplacedSubsection(NoticiaAsociada.subseccion);
					if(!string.IsNullOrEmpty(NoticiaAsociada.subseccion))
						PlayerPrefs.SetString("StateManager_InitialState", NoticiaAsociada.subseccion);
					StateManager.Instance.LoadLevel(NoticiaAsociada.seccion);
				}
			}
			else if(!string.IsNullOrEmpty(NoticiaAsociada.enlace))
			{
				Application.OpenURL(NoticiaAsociada.enlace);
			}
		}
	}
}
