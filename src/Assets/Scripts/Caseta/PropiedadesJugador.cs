/*
 * Tracks the player's properties in four kinds (casa, jardin, patio, vehiculo) and two selections:
 * actuales, the current one per kind, and skins, the one shown. On first use, Preprocesar numbers
 * each property within its kind by list position and copies those numbers into both selections.
 * Queries then compare a property's number with the current one to decide whether it is current,
 * past or next. Buying moves both selections and adds the property's energia to the team's
 * moralextra. Changing the displayed property moves only skins.
 */
using System.Collections.Generic;
using UnityEngine;

public class PropiedadesJugador
{
    /// <summary>
    /// List order fixes each property's orden within its kind, so reordering the list changes which
    /// properties count as past or next.
    /// </summary>
    public List<Propiedad> propiedades;

    public PropiedadesPoseidas actuales;
    public PropiedadesPoseidas skins;

    /// <summary>
    /// Set once Preprocesar has run and never cleared here, so properties added later get no orden.
    /// </summary>
    bool preprocesadas;

    /// <summary>
    /// Counters are per kind and start at 1. For example, [casa A, jardin B, casa C] gives A orden
    /// 1, B orden 1 and C orden 2; if actuales.idcasa is C, actuales.ordenCasa becomes 2. A
    /// selection whose id matches no property keeps its previous orden.
    /// </summary>
    private void Preprocesar()
    {
        if (preprocesadas) return;

        int ordencasa = 1;
        int ordenjardin = 1;
        int ordenpatio = 1;
        int ordenvehiculo = 1;
        foreach (var prop in propiedades)
        {
            if (prop.tipo == ETiposPropiedad.casa)
            {
                prop.orden = ordencasa++;
                if (prop.idpropiedad == actuales.idcasa)
                    actuales.ordenCasa = prop.orden;

                if (prop.idpropiedad == skins.idcasa)
                    skins.ordenCasa = prop.orden;
            }

            if (prop.tipo == ETiposPropiedad.jardin)
            {
                prop.orden = ordenjardin++;
                if (prop.idpropiedad == actuales.idjardin)
                    actuales.ordenJardin = prop.orden;

                if (prop.idpropiedad == skins.idjardin)
                    skins.ordenJardin = prop.orden;
            }

            if (prop.tipo == ETiposPropiedad.patio)
            {
                prop.orden = ordenpatio++;
                if (prop.idpropiedad == actuales.idpatio)
                    actuales.ordenPatio = prop.orden;

                if (prop.idpropiedad == skins.idpatio)
                    skins.ordenPatio = prop.orden;
            }

            if (prop.tipo == ETiposPropiedad.vehiculo)
            {
                prop.orden = ordenvehiculo++;
                if (prop.idpropiedad == actuales.idvehiculo)
                    actuales.ordenVehiculo = prop.orden;

                if (prop.idpropiedad == skins.idvehiculo)
                    skins.ordenVehiculo = prop.orden;
            }
        }

        preprocesadas = true;
    }

    /// <summary>
    /// All eight getters return a 1-based position within the kind, after making sure numbering has
    /// run.
    /// </summary>
    public int GetCasaActual()
    {
        Preprocesar();
        return actuales.ordenCasa;
    }

    public int GetJardinActual()
    {
        Preprocesar();
        return actuales.ordenJardin;
    }

    public int GetPatioActual()
    {
        Preprocesar();
        return actuales.ordenPatio;
    }

    public int GetVehiculoActual()
    {
        Preprocesar();
        return actuales.ordenVehiculo;
    }

    public int GetCasaActualSkin()
    {
        Preprocesar();
        return skins.ordenCasa;
    }

    public int GetJardinActualSkin()
    {
        Preprocesar();
        return skins.ordenJardin;
    }

    public int GetPatioActualSkin()
    {
        Preprocesar();
        return skins.ordenPatio;
    }

    public int GetVehiculoActualSkin()
    {
        Preprocesar();
        return skins.ordenVehiculo;
    }

    /// <summary>
    /// Matches by id against the slot of the property's own kind in the given set. Any other kind
    /// gives false.
    /// </summary>
    bool IsActualInterna(Propiedad propiedad, PropiedadesPoseidas actuales)
    {
        Preprocesar();
        if (propiedad.tipo == ETiposPropiedad.casa)
            return propiedad.idpropiedad == actuales.idcasa;

        if (propiedad.tipo == ETiposPropiedad.jardin)
            return propiedad.idpropiedad == actuales.idjardin;

        if (propiedad.tipo == ETiposPropiedad.patio)
            return propiedad.idpropiedad == actuales.idpatio;

        if (propiedad.tipo == ETiposPropiedad.vehiculo)
            return propiedad.idpropiedad == actuales.idvehiculo;

        return false;
    }

    public bool IsActual(Propiedad propiedad)
    {
        return IsActualInterna(propiedad, actuales);
    }

    public bool IsActualSkin(Propiedad propiedad)
    {
        return IsActualInterna(propiedad, skins);
    }

    /// <summary>
    /// Past means a strictly lower orden than the current one of the same kind. With ordenCasa 3,
    /// casas 1 and 2 are past and casa 3 is not.
    /// </summary>
    public bool IsPasada(Propiedad propiedad)
    {
        Preprocesar();
        if (propiedad.tipo == ETiposPropiedad.casa)
            return propiedad.orden < actuales.ordenCasa;

        if (propiedad.tipo == ETiposPropiedad.jardin)
            return propiedad.orden < actuales.ordenJardin;

        if (propiedad.tipo == ETiposPropiedad.patio)
            return propiedad.orden < actuales.ordenPatio;

        if (propiedad.tipo == ETiposPropiedad.vehiculo)
            return propiedad.orden < actuales.ordenVehiculo;

        return false;
    }

    /// <summary>
    /// Only the single property exactly one step after the current one qualifies. With ordenCasa 3,
    /// that is casa orden 4.
    /// </summary>
    public bool IsNext(Propiedad propiedad)
    {
        Preprocesar();
        if (propiedad.tipo == ETiposPropiedad.casa)
            return propiedad.orden == actuales.ordenCasa + 1;

        if (propiedad.tipo == ETiposPropiedad.jardin)
            return propiedad.orden == actuales.ordenJardin + 1;

        if (propiedad.tipo == ETiposPropiedad.patio)
            return propiedad.orden == actuales.ordenPatio + 1;

        if (propiedad.tipo == ETiposPropiedad.vehiculo)
            return propiedad.orden == actuales.ordenVehiculo + 1;

        return false;
    }

    public Propiedad ObtenerPorId(int id)
    {
        // Returns null when no property has this id.
        return propiedades.Find(obj => obj.idpropiedad == id);
    }

    /// <summary>
    /// Sums energia and tickets over the current and every past property of each kind. With current
    /// casa at orden 3, casas 1 to 3 all count. The current one is matched by id and past ones by
    /// orden.
    /// </summary>
    public void CalcularTotalHabilidades(out int moral, out int tickets)
    {
        moral = 0;
        tickets = 0;

        foreach(Propiedad p in propiedades)
        {
            if (IsActual(p) || IsPasada(p))
            {
                moral += p.energia;
                tickets += p.tickets;
            }
        }
    }

    /// <summary>
    /// Same sum, limited to properties of one kind.
    /// </summary>
    public void CalcularTotalHabilidades(ETiposPropiedad tipo, out int moral, out int tickets)
    {
        moral = 0;
        tickets = 0;

        foreach (Propiedad p in propiedades)
        {
            if (tipo == p.tipo)
            {
                if (IsActual(p) || IsPasada(p))
                {
                    moral += p.energia;
                    tickets += p.tickets;
                }
            }
        }
    }

    /// <summary>
    /// Points the skins slot of the property's kind at it. Its orden is whatever Preprocesar
    /// assigned, or the field's earlier value if no query has run yet. An unknown id makes nueva
    /// null and throws on nueva.tipo.
    /// </summary>
    public void ActualizarPostCambio(int idPropiedad)
    {
        var nueva = propiedades.Find(obj => obj.idpropiedad == idPropiedad);

        if (nueva.tipo == ETiposPropiedad.casa)
        {
            skins.idcasa = nueva.idpropiedad;
            skins.ordenCasa = nueva.orden;
        }

        if (nueva.tipo == ETiposPropiedad.jardin)
        {
            skins.idjardin = nueva.idpropiedad;
            skins.ordenJardin = nueva.orden;
        }

        if (nueva.tipo == ETiposPropiedad.patio)
        {
            skins.idpatio = nueva.idpropiedad;
            skins.ordenPatio = nueva.orden;
        }

        if (nueva.tipo == ETiposPropiedad.vehiculo)
        {
            skins.idvehiculo = nueva.idpropiedad;
            skins.ordenVehiculo = nueva.orden;
        }
    }

    /// <summary>
    /// Moves the actuales slot to the bought property, then calls ActualizarPostCambio so skins
    /// follows it too.
    /// </summary>
    public void ActualizarPostCompra(int idPropiedad)
    {
        var nueva = propiedades.Find(obj => obj.idpropiedad == idPropiedad);
        int energiaPropiedad = nueva.energia;

        if (nueva.tipo == ETiposPropiedad.casa)
        {
            actuales.idcasa = nueva.idpropiedad;
            actuales.ordenCasa = nueva.orden;
        }

        if (nueva.tipo == ETiposPropiedad.jardin)
        {
            actuales.idjardin = nueva.idpropiedad;
            actuales.ordenJardin = nueva.orden;
        }

        if (nueva.tipo == ETiposPropiedad.patio)
        {
            actuales.idpatio = nueva.idpropiedad;
            actuales.ordenPatio = nueva.orden;
        }

        if (nueva.tipo == ETiposPropiedad.vehiculo)
        {
            actuales.idvehiculo = nueva.idpropiedad;
            actuales.ordenVehiculo = nueva.orden;
        }

        // Adds only this property's energia, not the running total from CalcularTotalHabilidades.
        DatosJugador.Jugador.equipo.moralextra += energiaPropiedad;
        ActualizarPostCambio(idPropiedad);
    }
}

/// <summary>
/// One purchasable item. orden is filled by PropiedadesJugador.Preprocesar.
/// </summary>
public class Propiedad
{
    public int idpropiedad;
    public int orden;
    public string nombre;
    public string descripcion;
    public ETiposPropiedad tipo;
    public int tickets;
    public int energia;
    public int creditos;
    public int escudos;
    public ImagenCacheable imagen;
    public BundlePropiedad bundle;

    public class BundlePropiedad
    {
        public string fichero;
        public int version;
    }
}

/// <summary>
/// One selected id and its position per kind.
/// </summary>
public class PropiedadesPoseidas
{
    public int idcasa;
    public int idjardin;
    public int idpatio;
    public int idvehiculo;

    public int ordenCasa;
    public int ordenJardin;
    public int ordenPatio;
    public int ordenVehiculo;

    public PropiedadesPoseidas ()
    {

    }

    /// <summary>
    /// Copies all eight fields one by one.
    /// </summary>
    public PropiedadesPoseidas (PropiedadesPoseidas prop)
    {
        idcasa = prop.idcasa;
        idjardin = prop.idjardin;
        idpatio = prop.idpatio;
        idvehiculo = prop.idvehiculo;
        ordenCasa = prop.ordenCasa;
        ordenJardin = prop.ordenJardin;
        ordenPatio = prop.ordenPatio;
        ordenVehiculo = prop.ordenVehiculo;
    }

    /// <summary>
    /// Compares ids only, in the order casa, jardin, patio, vehiculo, and returns the first kind
    /// that differs. Returns null when all four ids match, whatever the orden fields hold.
    /// </summary>
    public ETiposPropiedad? GetDiferente(PropiedadesPoseidas other)
    {
        if (other.idcasa != idcasa)
            return ETiposPropiedad.casa;

        if (other.idjardin != idjardin)
            return ETiposPropiedad.jardin;

        if (other.idpatio != idpatio)
            return ETiposPropiedad.patio;

        if (other.idvehiculo != idvehiculo)
            return ETiposPropiedad.vehiculo;

        return null;
    }
}
