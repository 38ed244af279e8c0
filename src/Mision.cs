/// <summary>
/// A mission with its text, reward and a target scene (seccion) and state (subseccion). When
/// accepted, OnCambiarSeccion replaces the subsection through LinkSeccion. If the scene is already
/// loaded, the subsection becomes the current state; otherwise it is stored in PlayerPrefs as the
/// initial state before the scene loads. MarcarAcabada points the mission home unless novolverhome
/// is set.
/// </summary>
public class Mision
{
	public int id;

	public bool nueva;

	public bool novolverhome;

	public string titulo;

	public string texto;

	public RecompensaMision recompensa;

	public string seccion;

	public string subseccion;

	public void OnCambiarSeccion(bool aceptado)
	{
		if (!aceptado)
		{
			return;
		}
		if (string.IsNullOrEmpty(seccion))
		{
			return;
		}
		if (StateManager.loadedLevelName == seccion)
		{
			subseccion = LinkSeccion.GetReplacedSubsection(subseccion);
			if (!string.IsNullOrEmpty(subseccion))
			{
				StateManager.Instance.currentState = subseccion;
			}
		}
		else
		{
			subseccion = LinkSeccion.GetReplacedSubsection(subseccion);
			if (!string.IsNullOrEmpty(subseccion))
			{
				UnityEngine.PlayerPrefs.SetString("StateManager_InitialState", subseccion);
			}
			StateManager.Instance.LoadLevel(seccion);
		}
	}

	public void MarcarAcabada()
	{
		seccion = (novolverhome ? null : "Home");
		subseccion = (novolverhome ? null : "GUIPrincipal");
	}

	public void Actualizar(Mision nuevosDatos)
	{
		titulo = nuevosDatos.titulo;
		texto = nuevosDatos.texto;
	}
}
