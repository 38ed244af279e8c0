using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Periódico del juego (estado "GUINews", desde el botón de noticias de GUIOpciones): una fila por noticia
/// (título, texto e imagen) y una por banner de publicidad, cada una con su AccionesNoticia, que al tocarla
/// lleva a la sección de la noticia o abre su enlace. Usa el periódico que llegó con los datos iniciales
/// (Jugador.PrimerPeriodico) o lo pide al servidor (noticias/getNoticias).
/// </summary>
public class GUINews : GUIEstadoBase
{
    public UITable tbNoticias;
    public GameObject PrefabNoticia;
    public GameObject PrefabBanner;
    public GameObject lbSinNoticias;

    public override void BeginState()
    {
        base.BeginState();

        if (DatosJugador.Jugador.PrimerPeriodico != null)
        {
            MostrarNoticias(DatosJugador.Jugador.PrimerPeriodico);
        }
        else
        {
            pnFullScreen.ShowLoading(true);
            StartCoroutine(UtilidadesRedNews.GetListaNoticias(OnNoticiasRecibidas));
        }
    }

    void OnNoticiasRecibidas(ErrorRedBase error, ListaNoticias noticias)
    {
        pnFullScreen.ShowLoading(false);
        if (!error.isOK)
        {
            ColaMensajes.EncolarMensajeBasicoServer(error);
            noticias = null;
        }
        else
        {
            DatosJugador.Jugador.PrimerPeriodico = noticias;
        }
        MostrarNoticias(noticias);
    }

    void MostrarNoticias(ListaNoticias periodico)
    {
        List<GameObject> hijos = new List<GameObject>();
        foreach (Transform hijo in tbNoticias.transform)
        {
            hijos.Add(hijo.gameObject);
        }
        hijos.ForEach(hijo => DestroyImmediate(hijo));

        int filas = 0;
        if (periodico != null && periodico.noticias != null)
        {
            foreach (NoticiaNews noticia in periodico.noticias)
            {
                GameObject fila = NGUITools.AddChild(tbNoticias.gameObject, PrefabNoticia);
                fila.name = "Noticia" + (++filas).ToString("D2");
                WidgetsNoticia widgets = fila.GetComponent<WidgetsNoticia>();
                if (widgets != null)
                {
                    widgets.lbTitulo.text = noticia.titulo;
                    widgets.lbTexto.text = noticia.texto;
                    if (noticia.imagen != null)
                        widgets.texImagen.LoadTexture(Config.CDN, noticia.imagen);
                }
                fila.GetComponent<AccionesNoticia>().NoticiaAsociada = noticia;
            }
        }
        if (periodico != null && periodico.banners != null)
        {
            foreach (BannerPublicidadNoticias banner in periodico.banners)
            {
                GameObject fila = NGUITools.AddChild(tbNoticias.gameObject, PrefabBanner);
                fila.name = "Banner" + (++filas).ToString("D2");
                UIRemoteTexture imagen = fila.GetComponentInChildren<UIRemoteTexture>();
                if (imagen != null && banner.imagen != null)
                    imagen.LoadTexture(Config.CDN, banner.imagen);
                fila.GetComponent<AccionesNoticia>().BannerAsociado = banner;
            }
        }

        NGUITools.SetActive(lbSinNoticias, filas == 0);
        tbNoticias.repositionNow = true;
    }

    /// <summary>Vuelve a la pantalla desde la que se abrió el periódico (opciones o la home).</summary>
    public void OnCerrar()
    {
        string anterior = StateManager.Instance.prevState;
        if (string.IsNullOrEmpty(anterior) || anterior == "GUINews" || StateManager.Instance.GetStateObject(anterior) == null)
            anterior = "GUIPrincipal";
        StateManager.Instance.currentState = anterior;
    }
}

/// <summary>Textos e imagen de una fila de noticia del periódico.</summary>
public class WidgetsNoticia : MonoBehaviour
{
    public UILabel lbTitulo;
    public UILabel lbTexto;
    public UIRemoteTexture texImagen;
}
