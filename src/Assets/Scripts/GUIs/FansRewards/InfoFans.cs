using System.Collections.Generic;

/// <summary>
/// Información de fans del jugador (fans/getFans): lista de fans, premios por número de socios,
/// código para que otros le agreguen y el texto del correo de invitación.
/// </summary>
public class InfoFans
{
	public List<Fan> fans = new List<Fan>();
	public List<PremioFans> premios = new List<PremioFans>();
	public string codigofan;
	public string asuntomail;
	public string cuerpomail;

	/// <summary>
	/// Siguiente premio por conseguir: el no entregado que pide menos socios. Null si no queda ninguno.
	/// </summary>
	public PremioFans GetProximoPremio()
	{
		PremioFans proximo = null;
		if (premios == null)
		{
			return null;
		}
		foreach (PremioFans premio in premios)
		{
			if (premio.entregado == 0 && (proximo == null || premio.sociosnecesarios < proximo.sociosnecesarios))
			{
				proximo = premio;
			}
		}
		return proximo;
	}
}

/// <summary>
/// Premio que se entrega al llegar a un número de fans (socios).
/// </summary>
public class PremioFans
{
	public int sociosnecesarios;
	public string descripcion;
	public ImagenCacheable imagen;

	/// <summary>Mayor que 0 si ya se ha entregado.</summary>
	public int entregado;
}

/// <summary>
/// Respuesta de fans/setAgregarAmigo: el fan nuevo, el objeto ganado si se llega a un premio
/// y las misiones que se han actualizado.
/// </summary>
public class ResultadoAgregarFan
{
	public Fan nuevofan;
	public Item objeto;
	public List<Mision> misionesactualizadas;
}
