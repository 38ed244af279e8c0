/// <summary>
/// Categorías de los mensajes del buzón. El valor entero es el campo "categoria" de cada mensaje
/// que manda el servidor (MensajeMail.categoria) y el que se le manda al borrar por categoría.
/// </summary>
public enum CategoriasMensajesMail
{
    Retos = 1,
    Notificacion = 2
}
