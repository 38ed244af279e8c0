// Incrementos de habilidades (de un objeto, de una receta o el bonus del equipo).

using System.Collections.Generic;

/// <summary>
/// Puntos que suma algo (un objeto, el bonus del equipo) a cada habilidad del jugador. "moral" suma a la energía.
/// </summary>
public class Incremento
{
    public int ataque;
    public int defensa;
    public int tecnica;
    public int velocidad;
    public int moral;

    /// <summary>
    /// Devuelve el incremento número <paramref name="indice"/> (desde 0) de entre los que no son cero,
    /// en el orden ataque, defensa, técnica, velocidad, moral; o null si no hay tantos.
    /// </summary>
    public DatoIncremento GetIncremento(int indice)
    {
        // The list is rebuilt on every call, and indices count only nonzero fields. Example:
        // defensa 3, moral 2 and the rest 0 give index 0 Defensa +3, index 1 Moral +2, index 2
        // null.
        List<DatoIncremento> lista = new List<DatoIncremento>();
        Anyadir(lista, EJugadorCaracteristicas.Ataque, ataque);
        Anyadir(lista, EJugadorCaracteristicas.Defensa, defensa);
        Anyadir(lista, EJugadorCaracteristicas.Tecnica, tecnica);
        Anyadir(lista, EJugadorCaracteristicas.Velocidad, velocidad);
        Anyadir(lista, EJugadorCaracteristicas.Moral, moral);

        if (indice < 0 || indice >= lista.Count)
        {
            return null;
        }
        return lista[indice];
    }

    static void Anyadir(List<DatoIncremento> lista, EJugadorCaracteristicas atributo, int mejora)
    {
        // Only zero is skipped. Negative values are listed.
        if (mejora != 0)
        {
            lista.Add(new DatoIncremento { Atributo = atributo, Mejora = mejora });
        }
    }
}

/// <summary>
/// Un incremento sobre una sola característica: cuál y cuánto. Es también lo que se manda al servidor al mejorar un objeto.
/// </summary>
public class DatoIncremento
{
    public EJugadorCaracteristicas Atributo;
    public int Mejora;
}
