using System.Collections.Generic;

/// <summary>
/// Figuras de los rodillos de la tragaperras.
/// </summary>
public enum FigurasTragaperras
{
	none,
	copa,
	estrella,
	lingote,
	matlegendario,
	matunico,
	matespecial
}

/// <summary>
/// Combinación premiada de la tragaperras: las tres figuras (none = cualquiera en esa posición),
/// los puntos que da y si regala una tirada.
/// </summary>
public class CombinacionTragaperras
{
	/// <summary>
	/// The default empty array never matches in Coincide.
	/// </summary>
	public FigurasTragaperras[] figuras = new FigurasTragaperras[0];
	public int puntos;
	public bool tiradaGratis;

	/// <summary>
	/// True si las figuras sacadas encajan con esta combinación, posición a posición.
	/// </summary>
	public bool Coincide(FigurasTragaperras[] sacadas)
	{
		// Null or empty arrays, or arrays of different length, never match.
		if (figuras == null || sacadas == null || figuras.Length == 0 || figuras.Length != sacadas.Length)
		{
			return false;
		}
		for (int i = 0; i < figuras.Length; i++)
		{
			// none acts as a wildcard for that position.
			if (figuras[i] != FigurasTragaperras.none && figuras[i] != sacadas[i])
			{
				return false;
			}
		}
		return true;
	}

	/// <summary>Combinación especial de copas: todas las figuras son copas.</summary>
	public bool IsEspecialCopas()
	{
		return IsEspecialCopas(figuras);
	}

	/// <summary>Combinación especial de estrellas: todas las figuras son estrellas.</summary>
	public bool IsEspecialEstrellas()
	{
		return IsEspecialEstrellas(figuras);
	}

	public static bool IsEspecialCopas(FigurasTragaperras[] figs)
	{
		return TodasIguales(figs, FigurasTragaperras.copa);
	}

	public static bool IsEspecialEstrellas(FigurasTragaperras[] figs)
	{
		return TodasIguales(figs, FigurasTragaperras.estrella);
	}

	static bool TodasIguales(FigurasTragaperras[] figs, FigurasTragaperras figura)
	{
		// Null or empty gives false, so an empty list is not treated as special.
		if (figs == null || figs.Length == 0)
		{
			return false;
		}
		foreach (FigurasTragaperras f in figs)
		{
			if (f != figura)
			{
				return false;
			}
		}
		return true;
	}
}

/// <summary>
/// Configuración del minijuego de la tragaperras (datosextra del trabajo de carrera).
/// </summary>
public class InfoTragaperras
{
	public List<CombinacionTragaperras> listacombinaciones = new List<CombinacionTragaperras>();
	public int maxTiradasGratis;

	/// <summary>
	/// Primera combinación de la lista que encaja con las figuras sacadas, o null si no hay premio.
	/// </summary>
	public CombinacionTragaperras IsPremio(FigurasTragaperras[] figuras)
	{
		if (listacombinaciones == null)
		{
			return null;
		}
		// Find returns the first match, so list order is the priority.
		return listacombinaciones.Find(comb => comb.Coincide(figuras));
	}
}
