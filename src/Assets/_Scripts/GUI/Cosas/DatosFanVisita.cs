/// <summary>
/// Datos de la casa de un fan que se va a visitar (fans/getVisita): quién es, su casa, su aspecto,
/// el regalo que ya le hemos dejado (si hay) y cuántos regalos nos quedan por dejar hoy.
/// </summary>
public class DatosFanVisita
{
    public int idusuario;
    public string nombre;
    public int idcasa;
    public Equipo equipo;
    public Jugador_Fisico fisico;
    public Regalo regalo;
    public int regalospendientes;
}
