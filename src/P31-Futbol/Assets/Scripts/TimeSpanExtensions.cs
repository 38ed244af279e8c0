using System;

/// <summary>
/// Formato corto de un intervalo de tiempo para las cuentas atrás de la interfaz
/// (packs, ofertas, descanso, mundial): dos unidades, la mayor primero.
/// </summary>
public static class TimeSpanExtensions
{
	public static string ToStringFormatShort(this TimeSpan intervalo)
	{
		if (intervalo.TotalDays >= 1)
			return string.Format("{0}d {1:D2}h", (int)intervalo.TotalDays, intervalo.Hours);

		if (intervalo.TotalHours >= 1)
			return string.Format("{0}h {1:D2}m", intervalo.Hours, intervalo.Minutes);

		return string.Format("{0:D2}:{1:D2}", intervalo.Minutes, intervalo.Seconds);
	}
}
