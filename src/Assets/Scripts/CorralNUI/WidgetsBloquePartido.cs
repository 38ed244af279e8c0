/*
 * Shows a rival's team crest, from its image when present and otherwise from its JSON description,
 * and its name.
 */
using UnityEngine;

public class WidgetsBloquePartido : MonoBehaviour 
{
	public GameObject goRaiz;
	public UIEscudoConfigurable escudo;
	public UILabel lbNombre;

	public void Config(Retos.Rival rival)
	{
		if(rival.datosbaseequipo.imagenescudo != null)
		{
			escudo.Configurar(rival.datosbaseequipo.imagenescudo);
		}
		else
		{
			escudo.Configurar(rival.datosbaseequipo.jsonescudo);
		}
		lbNombre.text = rival.nombre;
	}
}
