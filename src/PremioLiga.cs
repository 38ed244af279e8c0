/*
 * A prize band for positions posmin to posmax, with its rewards and promotion or relegation kind.
 * A posmax of 0 makes the band match any position in Liga's lookups.
 */
using System.Collections.Generic;
using UnityEngine;

public class PremioLiga
{
	public int posmin;

	public int posmax;

	public int escudos;

	public int fama;

	public int creditos;

	public int puntoshabilidad;

	public PremioLigaAscensoDescenso ascensodescenso;

	public static List<Color> ColoresPremios;

	/// <summary>
	/// Builds the seven-colour palette on first use. A rango outside 0 to 6 falls back to the last
	/// colour, so both -1 and 9 give the last entry.
	/// </summary>
	public static Color GetColor(int rango)
	{
		if (ColoresPremios == null || ColoresPremios.Count == 0)
		{
			ColoresPremios = new List<Color>();
			ColoresPremios.Add(new Color(0.027f, 0.531f, 0.925f));
			ColoresPremios.Add(new Color(0.347f, 0.519f, 0.152f));
			ColoresPremios.Add(new Color(0.91f, 0.687f, 0.156f));
			ColoresPremios.Add(new Color(0.79f, 0.398f, 0.199f));
			ColoresPremios.Add(new Color(0.878f, 0.878f, 0.878f));
			ColoresPremios.Add(new Color(0.554f, 0.554f, 0.554f));
			ColoresPremios.Add(new Color(0.781f, 0.25f, 0.269f));
		}
		if (0 <= rango && rango < ColoresPremios.Count)
		{
			return ColoresPremios[rango];
		}
		return ColoresPremios[ColoresPremios.Count - 1];
	}

	public bool Ascenso1 => ascensodescenso == PremioLigaAscensoDescenso.ascenso1;

	public bool Ascenso2 => ascensodescenso == PremioLigaAscensoDescenso.ascenso2;

	public bool Descenso => ascensodescenso == PremioLigaAscensoDescenso.descenso;

	public bool AscensoDescenso => ascensodescenso != PremioLigaAscensoDescenso.nada;
}
