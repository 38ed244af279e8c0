using System.Collections.Generic;

/// <summary>
/// Regalo que un fan ha dejado en la casa del jugador (o que el jugador deja en la de un fan).
/// x es la posición horizontal donde está colocado el paquete.
/// </summary>
public class Regalo
{
    public int id;
    public float x;
}

/// <summary>
/// Regalos pendientes de abrir del jugador (fans/getRegalos).
/// </summary>
public class InfoRegalos
{
    public List<Regalo> listado = new List<Regalo>();
}

/// <summary>
/// Contenido de un regalo abierto (fans/setRecogerRegalo): un material (con el inventario nuevo)
/// o, si no hay material, unos créditos sorpresa.
/// </summary>
public class ContenidoRegalo
{
    public MaterialInventario material;
    public Inventario inventario;
    public int creditos;
}
