/*
 * Decides whether a lockable section is open to the player. It reads the unlock level for that
 * section from the loaded configuration and compares it with the player's current level. Without
 * configuration data every section is allowed.
 */
using PRINOTRA.Era;
using UnityEngine;

/// <summary>
/// Check que bloquea ciertas secciones (configurable por el cliente) hasta que no se alcance determinado nivel
/// </summary>
public static class BloqueoSubsecciones
{
    public enum SeccionesBloqueables
    {
        fans,
        crafting,
        tienda_materiales,
        ligas,
        propiedades,
        crafting_materiales,
        torneos
    }

    public static bool CheckPermitido(SeccionesBloqueables seccion)
    {
        // Missing configuration, or a missing block of section locks, leaves everything unlocked,
        // so this check cannot block a section before configuration has loaded.
        if (Config.Configuracion == null || Config.Configuracion.bloqueosecciones == null)
        {
            return true;
        }

        int nivelLimite = 0;

        // Obtenemos el nivel límite a partir del cuál está permitida esa seccion
        switch (seccion)
        {
            case SeccionesBloqueables.fans:
                nivelLimite = Config.Configuracion.bloqueosecciones.fans;
                break;
            case SeccionesBloqueables.crafting:
                nivelLimite = Config.Configuracion.bloqueosecciones.crafting;
                break;
            case SeccionesBloqueables.tienda_materiales:
                nivelLimite = Config.Configuracion.bloqueosecciones.tienda_materiales;
                break;
            case SeccionesBloqueables.ligas:
                nivelLimite = Config.Configuracion.bloqueosecciones.ligas;
                break;
            case SeccionesBloqueables.propiedades:
                nivelLimite = Config.Configuracion.bloqueosecciones.propiedades;
                break;
            case SeccionesBloqueables.crafting_materiales:
                nivelLimite = Config.Configuracion.bloqueosecciones.crafting_materiales;
                break;
            case SeccionesBloqueables.torneos:
                nivelLimite = Config.Configuracion.bloqueosecciones.torneos;
                break;
            default:
                nivelLimite = 0;
                break;
        }

        // A section opens once the player's level reaches its limit. For example, a limit of 5
        // with level 5 gives true, and level 4 gives false. A limit of 0 allows any level of zero
        // or more.
        return nivelLimite <= DatosJugador.Jugador.recursos.nivel;
    }
}
