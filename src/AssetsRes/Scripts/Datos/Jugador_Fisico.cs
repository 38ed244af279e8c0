// Aspecto físico del jugador.

/// <summary>
/// Aspecto físico del jugador. Cada valor es el índice (desde 1) de la opción elegida en el creador de personajes.
/// </summary>
public class Jugador_Fisico
{
    /// <summary>
    /// Fields left unset stay at 0, which is below the 1-based option range.
    /// </summary>
    public int cabeza;
    public int pelo;
    public int piel;
    public int colorpelo;
    public int barba;
}
