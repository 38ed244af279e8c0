// Enumerados de los datos del jugador (ranuras del vestuario, características, posiciones y encuadres de cámara).

/// <summary>
/// Ranuras del vestuario del jugador. El valor coincide con el idcategoria que manda el servidor para cada objeto
/// (1 = camiseta, ...; el orden de las pestañas de la tienda) y con el valor de <see cref="EPosicionesCamaraJugador"/> del mismo nombre (se convierten entre sí con un cast).
/// </summary>
public enum EInventarioSlot
{
    /// <summary>
    /// These values must stay equal to the server's idcategoria and to EPosicionesCamaraJugador,
    /// because code casts between them.
    /// </summary>
    Camiseta = 1,
    Pantalon = 2,
    Medias = 3,
    Botas = 4,
    Amuleto = 5,
    Balon = 6
}

/// <summary>
/// Encuadres de la cámara que enfoca al jugador: el general y uno por cada ranura del vestuario (mismo valor que <see cref="EInventarioSlot"/>).
/// </summary>
public enum EPosicionesCamaraJugador
{
    /// <summary>
    /// General has no matching slot. Cast to EInventarioSlot, 0 is an unnamed value.
    /// </summary>
    General = 0,
    Camiseta = 1,
    Pantalon = 2,
    Medias = 3,
    Botas = 4,
    Amuleto = 5,
    Balon = 6
}

/// <summary>
/// Características del jugador que se pueden mejorar en un objeto. El nombre en minúsculas es el del icono ("icono-habilidad-ataque").
/// </summary>
public enum EJugadorCaracteristicas
{
    Ataque,
    Defensa,
    Tecnica,
    Velocidad,
    Moral
}

/// <summary>
/// Posiciones del jugador en el campo. El valor es el idposicion de la cuenta y el número del texto "posicion_N".
/// </summary>
public enum EJugadorPosiciones
{
    /// <summary>
    /// Numbering starts at 1, so 0 is no position.
    /// </summary>
    Portero = 1,
    DefensaLateralDerecho = 2,
    DefensaCentralDerecho = 3,
    DefensaCentralIzquierdo = 4,
    DefensaLateralIzquierdo = 5,
    CentrocampistaMedioDerecho = 6,
    CentrocampistaMedioDefensivo = 7,
    CentrocampistaMedioCentro = 8,
    CentrocampistaMedioIzquierdo = 9,
    Delantero = 10,
    SegundoDelantero = 11
}
