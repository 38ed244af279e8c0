using UnityEngine;

/// <summary>
/// Clase para agrupar los objetos de la pantalla de ligas que van a ser adaptados segun 
/// el tipo de competicion que se va a mostrar
/// </summary>
[System.Serializable]
public class WidgetsPersonalizacionCompeticiones
{
	public GameObject	goTrofeos;
	public GameObject	camGeneral;
	public Color colorNieblaCopa;
	public Texture2D	banderasCopa;
	public Texture2D	banderasDefault;
	public Material		skyboxDefault;
	public Material		skyboxCopa;

	/// <summary>
	/// Hidden from the Inspector, so these two are expected to be assigned from code rather than in
	/// the scene.
	/// </summary>
	[HideInInspector]
	public GameObject banderas;
	[HideInInspector]
	public CamaraAutoOrbit orbCamara;
}
