// Habilidades del jugador (puntos de ataque, defensa, técnica, velocidad, moral y puntos por repartir).

/// <summary>
/// Habilidades del jugador tal como las manda el servidor. La "energia" es la moral (máximo de energía del jugador)
/// y "phabilidad" los puntos de habilidad que le quedan por repartir.
/// </summary>
public class Jugador_Habilidades
{
    public int ataque;
    public int defensa;
    public int tecnica;
    public int velocidad;
    public int energia;
    public int phabilidad;

    public Jugador_Habilidades()
    {
    }

    /// <summary>
    /// Copia de otras habilidades (para modificarlas sin tocar las originales). Si no hay originales, queda a cero.
    /// </summary>
    public Jugador_Habilidades(Jugador_Habilidades otras)
    {
        // A null source leaves every field at zero instead of throwing.
        if (otras != null)
        {
            ataque = otras.ataque;
            defensa = otras.defensa;
            tecnica = otras.tecnica;
            velocidad = otras.velocidad;
            energia = otras.energia;
            phabilidad = otras.phabilidad;
        }
    }

    /// <summary>
    /// Suma de los puntos repartidos entre ataque, defensa, técnica y velocidad.
    /// </summary>
    public int CalcularTotalPuntosRepartidos()
    {
        // Only the four spent stats count; energia and phabilidad are left out. Example: 3 + 2 + 4
        // + 1 = 10.
        return ataque + defensa + tecnica + velocidad;
    }

    /// <summary>
    /// True si todas las habilidades (y los puntos por repartir) coinciden con las dadas.
    /// </summary>
    public bool EsIgualA(Jugador_Habilidades otras)
    {
        if (otras == null)
        {
            return false;
        }
        // Unlike the total, this also compares energia and phabilidad, so a change in unspent
        // points makes the two unequal.
        return ataque == otras.ataque
            && defensa == otras.defensa
            && tecnica == otras.tecnica
            && velocidad == otras.velocidad
            && energia == otras.energia
            && phabilidad == otras.phabilidad;
    }
}
