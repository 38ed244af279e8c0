// Fila del listado de premios de liga (GUIPremiosLiga).

using UnityEngine;

/// <summary>
/// Una fila del listado de premios de la liga o la copa: el rango de posiciones (con el color del rango),
/// lo que se gana (escudos, créditos, puntos de habilidad) y si supone ascenso o descenso.
/// </summary>
public class WidetsPremioLiga : MonoBehaviour
{
	public UILabel lbPosiciones;
	public UISprite spFondo;
	public UILabel lbEscudos;
	public UILabel lbCreditos;
	public UILabel lbPuntosHabilidad;
	public GameObject goEscudos;
	public GameObject goCreditos;
	public GameObject goPuntosHabilidad;
	public GameObject goAscenso;
	public GameObject goDescenso;

	/// <summary>
	/// Muestra el premio en la fila, con el color de su rango.
	/// </summary>
	public void Asignar(PremioLiga premio, Color color)
	{
		// A null prize leaves the row as it was.
		if (premio == null)
		{
			return;
		}

		if (lbPosiciones != null)
		{
			// posmax 0 marks an open-ended range: posmin 11 shows as "11º+".
			if (premio.posmax == 0)
			{
				lbPosiciones.text = premio.posmin + "º+";
			}
			else if (premio.posmin == premio.posmax)
			{
				lbPosiciones.text = premio.posmin + "º";
			}
			else
			{
				lbPosiciones.text = premio.posmin + "º - " + premio.posmax + "º";
			}
		}
		if (spFondo != null)
		{
			spFondo.color = color;
		}

		MostrarCantidad(goEscudos, lbEscudos, premio.escudos);
		MostrarCantidad(goCreditos, lbCreditos, premio.creditos);
		MostrarCantidad(goPuntosHabilidad, lbPuntosHabilidad, premio.puntoshabilidad);

		if (goAscenso != null)
		{
			// Either kind of promotion shows the same ascent icon.
			NGUITools.SetActive(goAscenso, premio.Ascenso1 || premio.Ascenso2);
		}
		if (goDescenso != null)
		{
			NGUITools.SetActive(goDescenso, premio.Descenso);
		}
	}

	void MostrarCantidad(GameObject contenedor, UILabel etiqueta, int cantidad)
	{
		if (etiqueta != null)
		{
			etiqueta.text = cantidad.ToString("N0");
		}
		if (contenedor != null)
		{
			// Zero or negative amounts hide their container, but the label text is still written.
			NGUITools.SetActive(contenedor, cantidad > 0);
		}
	}
}
