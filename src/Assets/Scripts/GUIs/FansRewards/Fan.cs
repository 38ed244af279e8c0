/// <summary>
/// Fan (socio) del jugador, tal como lo manda el servidor en fans/getFans.
/// Un fan sin nombre es una invitación todavía no aceptada (se pinta con el prefab vacío).
/// </summary>
public class Fan
{
	public int idusuario;
	public string nombre;
	public int nivel;
	public DatosBaseEquipo datosbaseequipo;

	/// <summary>1 si está marcado como favorito, 0 si no.</summary>
	public int fav;

	/// <summary>1 si tiene un nivel muy inferior al del jugador (se avisa antes de retarle).</summary>
	public int lowlevel;

	/// <summary>
	/// True si el fan es un jugador real (no una invitación pendiente).
	/// </summary>
	public bool IsValido
	{
		get { return !string.IsNullOrEmpty(nombre); }
	}

	/// <summary>
	/// Crea el rival de un reto contra este fan. Null si el fan no es válido.
	/// </summary>
	public Retos.Rival GenerarRival()
	{
		if (!IsValido)
		{
			return null;
		}
		return new Retos.Rival
		{
			idusuario = idusuario,
			nombre = nombre,
			nivel = nivel,
			datosbaseequipo = datosbaseequipo
		};
	}
}
