// El inventario de materiales del jugador (para fabricar objetos y regalar).

using System.Collections.Generic;

/// <summary>
/// Materiales que tiene el jugador. Lo manda el servidor (getInventario) y viene también tras fabricar, recoger regalos o misiones.
/// </summary>
public class Inventario
{
    /// <summary>
    /// This starts as an empty list rather than null.
    /// </summary>
    public List<MaterialInventario> items = new List<MaterialInventario>();
}

/// <summary>
/// Materiales ganados que esperan a entrar en el inventario (cuando no caben). Misma forma que el inventario.
/// </summary>
public class InventarioEnEspera : Inventario
{
}

/// <summary>
/// Un material: en el inventario (id = su posición), como componente de una receta (cantidad necesaria y disponibles del jugador)
/// o como recompensa.
/// </summary>
public class MaterialInventario
{
    /// <summary>Posición del material en el inventario.</summary>
    public int id;
    /// <summary>Identificador del tipo de material.</summary>
    public int iditem;
    public string nombre;
    public ImagenCacheable imagen;
    /// <summary>
    /// Its meaning depends on use: units held in the inventory, units a recipe needs, or units a
    /// reward gives.
    /// </summary>
    public int cantidad;
    /// <summary>Unidades que tiene el jugador (en las recetas).</summary>
    public int disponibles;
    /// <summary>Valor del material (para calcular su coste en escudos).</summary>
    public float vo;
}
