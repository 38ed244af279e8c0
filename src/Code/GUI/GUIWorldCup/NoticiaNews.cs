using System.Collections.Generic;

/// <summary>
/// Noticia del periódico. Al tocarla lleva a una sección (escena) y subsección (estado) del juego,
/// con una subsección extra opcional dentro del estado, o abre un enlace externo.
/// </summary>
public class NoticiaNews
{
	public string titulo;
	public string texto;
	public ImagenCacheable imagen;
	public string seccion;
	public string subseccion;
	public string subseccionextra;
	public string enlace;
}

/// <summary>
/// Banner de publicidad del periódico: abre su enlace.
/// </summary>
public class BannerPublicidadNoticias
{
	public ImagenCacheable imagen;
	public string enlace;
}

/// <summary>
/// Periódico que manda el servidor (noticias/getNoticias y datos iniciales): noticias y banners.
/// </summary>
public class ListaNoticias
{
	public List<NoticiaNews> noticias = new List<NoticiaNews>();
	public List<BannerPublicidadNoticias> banners = new List<BannerPublicidadNoticias>();
}
