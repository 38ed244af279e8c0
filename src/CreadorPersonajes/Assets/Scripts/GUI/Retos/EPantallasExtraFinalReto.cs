/// <summary>
/// Pantallas extra que se enseñan tras el final de un reto, en el orden en que pueden salir.
/// </summary>
public enum EPantallasExtraFinalReto
{
    CompletadaCiudad,
    DesbloqueoPais,
    DesbloqueoCiudad,
    SubidaNivel,
    MejorasPersonaje,
    CierrePrematuro
}
