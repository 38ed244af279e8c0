using UnityEngine;
using System.Text;

/// <summary>
/// Ranking de jugadores de uno de los dos equipos del partido del World Cup (local o visitante):
/// posición, nombre, nivel y puntos de los mejores, en columnas de texto, con el color del equipo.
/// </summary>
public class WorldCupMatchPlayersController : MonoBehaviour
{
    /// <summary>Equipo cuyo ranking se enseña.</summary>
    public WorldCup.Match.RankingType RankingType;
    /// <summary>Color del equipo (cabecera y el propio jugador).</summary>
    public Color RankingColor = Color.white;

    public UISprite sprHeader;
    public UILabel lblPositions;
    public UILabel lblNames;
    public UILabel lblLevels;
    public UILabel lblPoints;
    /// <summary>Filas que se enseñan como máximo.</summary>
    public int MaxRows = 10;

    /// <summary>
    /// Vuelve a pintar el ranking con el partido actual de WorldCup.
    /// </summary>
    public void Refresh()
    {
        if (sprHeader != null)
        {
            sprHeader.color = RankingColor;
        }

        StringBuilder posiciones = new StringBuilder();
        StringBuilder nombres = new StringBuilder();
        StringBuilder niveles = new StringBuilder();
        StringBuilder puntos = new StringBuilder();

        WorldCup.WorldCupStatus status = WorldCup.Instance.CurrentStatus;
        WorldCup.Match match = status != null ? status.match : null;
        int filas = match == null ? 0 : Mathf.Min(match.GetRankingLength(RankingType), MaxRows);
        string colorJugador = ColorHex(RankingColor);

        for (int i = 0; i < filas; i++)
        {
            WorldCup.Match.RankingEntry entrada = match.GetRankingEntry(RankingType, i);
            if (entrada == null)
            {
                continue;
            }
            bool esJugador = Config.Cuenta != null && entrada.UserIdStr == Config.Cuenta.idusuario;
            int posicion = entrada.Position > 0 ? entrada.Position : i + 1;
            string nombre = esJugador ? "[" + colorJugador + "]" + entrada.Name + "[-]" : entrada.Name;

            posiciones.Append(posicion).Append('\n');
            nombres.Append(nombre).Append('\n');
            niveles.Append(entrada.LevelStr).Append('\n');
            puntos.Append(entrada.PointsStr).Append('\n');
        }

        PonerTexto(lblPositions, posiciones);
        PonerTexto(lblNames, nombres);
        PonerTexto(lblLevels, niveles);
        PonerTexto(lblPoints, puntos);
    }

    /// <summary>Color en el formato RRGGBB de los códigos de color de las etiquetas NGUI.</summary>
    static string ColorHex(Color c)
    {
        return Mathf.RoundToInt(Mathf.Clamp01(c.r) * 255f).ToString("X2")
             + Mathf.RoundToInt(Mathf.Clamp01(c.g) * 255f).ToString("X2")
             + Mathf.RoundToInt(Mathf.Clamp01(c.b) * 255f).ToString("X2");
    }

    static void PonerTexto(UILabel lb, StringBuilder texto)
    {
        if (lb != null)
        {
            lb.text = texto.ToString().TrimEnd('\n');
        }
    }
}
