/*
 * Acts as the root fullscreen controller. It maps each message panel type to its panel, routes
 * messages to the matching panel and tracks whether a message is showing. Its loading overlay is
 * driven by two flags combined every frame, and it manages a shared background texture.
 * GUIPanelesFront finds this component by the "Root FullScreen" tag and calls ClearMensaje when a
 * panel finishes closing.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(UIPanel))]
public class PanelesFullscreen : MonoBehaviour
{
    public UIPanel pnLoading;
    public PanelLoading controlLoading;

    public UIPanel pnMisiones;

    public List<ParejaPaneleMensaje> lsPanelesFront;

    Dictionary<TiposPanelesMensajes, GUIPanelesFront> dcPanelesFront;
    public WidgetsMensajes widgetsMensajes;

    public GameObject spDestello;

    public UITexture spFondo;

    public Texture2D pixelNegro;
    public Texture2D pixelBlanco;
    /// <summary>
    /// Builds the lookup in Awake so that the Start method here, and calls from other scripts, find
    /// it ready. A type listed twice makes Add throw.
    /// </summary>
    void Awake()
    {
        dcPanelesFront = new Dictionary<TiposPanelesMensajes, GUIPanelesFront>();
        foreach (ParejaPaneleMensaje pareja in lsPanelesFront)
        {
            dcPanelesFront.Add(pareja.tipo, pareja.panel);
        }
    }

    void Start()
    {
        if(pnLoading != null)
        {
            NGUITools.SetActive(pnLoading.gameObject, false);
        }
        // OnActivar(null) hides every message panel at startup.
        foreach (GUIPanelesFront panel in dcPanelesFront.Values)
        {
            panel.OnActivar(null);
        }
        if (spDestello != null)
        {
            NGUITools.SetActive(spDestello, false);
        }
        if(spFondo != null)
        {
            NGUITools.SetActive(spFondo.gameObject, false);
        }
    }

    bool _mostrandoMensaje = false;

    bool _showLoading = false;
    bool _showLoadingFromRequest = false;

    public bool ShowLoadingForced
    {
        get
        {
            return _showLoading;
        }
    }

    /// <summary>
    /// The overlay stays visible while either flag is set: a request ending does not hide a loading
    /// screen that ShowLoading(true) still requests.
    /// </summary>
    void Update()
    {
        bool show = _showLoading || _showLoadingFromRequest;
        ShowLoadingInternal(show);
    }

    public void ShowLoading(bool show)
    {
        _showLoading = show;   
    }

    public void ShowLoadingFromRequest(bool show)
    {
        _showLoadingFromRequest = show;
    }

    public void ShowLoadingInternal(bool show)
    {
        // Acts only on a change of visibility, so the label and progress are reset when the
        // overlay appears, not every frame, and text set by MostrarLabelLoading stays.
        if (pnLoading != null && show != pnLoading.gameObject.activeInHierarchy)
        {

            NGUITools.SetActive(pnLoading.gameObject, show);
            if (show)
            {
                controlLoading.Label.text = string.Empty;
                NGUITools.SetActive(controlLoading.ContenedorProgreso, false);
            }

        }
    }

    public void MostrarLabelLoading(string texto)
    {
        controlLoading.Label.text = texto;
    }

    public void MostrarProgresoLoading(float progreso)
    {
        NGUITools.SetActive(controlLoading.ContenedorProgreso, true);
        // Progress is clamped to the 0–1 range, so 1.3 displays as 1.
        controlLoading.Progreso = Mathf.Clamp01(progreso);
    }

    public void MostrarMensaje(MensajeGUI mensaje)
    {
        if (mensaje != null)
        {
            _mostrandoMensaje = true;
            // The dictionary indexer throws for a type missing from the list; the null check below
            // covers a listed type whose panel slot is empty.
            GUIPanelesFront panel = dcPanelesFront[mensaje.tipoPanelNecesario];

            if (panel == null)
            {
                PRINOTRADebug.LogError("PanelesFullscreen: No tenemos panel para un mensaje de tipo" + mensaje.tipoPanelNecesario.ToString());
                return;
            }

            panel.OnActivar(mensaje);
        }
        else
        {
            PRINOTRADebug.LogWarning("Panelesfullscreen:MostrarMensaje: mensaje == null");
        }

    }

    public void ClearMensaje()
    {
        _mostrandoMensaje = false;
        

    }

    public bool IsMostrandoMensaje()
    {
        return _mostrandoMensaje;
    }



    public void ActivarDestello(bool activa)
    {
        NGUITools.SetActive(spDestello, activa);
    }

    public void MostrarFondo(Texture2D txt)
    {
        ResetColorFondo();
        NGUITools.SetActive(spFondo.gameObject, true);
        spFondo.mainTexture = txt;
    }

    /// <summary>
    /// Loads the image from the CDN, then unloads unused assets so a replaced background texture
    /// can be freed.
    /// </summary>
    public void MostrarFondo(ImagenCacheable imagen)
    {
        ResetColorFondo();
        UIRemoteTexture remote = spFondo.GetComponent<UIRemoteTexture>();
        if (remote != null)
        {
            NGUITools.SetActive(spFondo.gameObject, true);
            remote.LoadTexture(Config.CDN, imagen);
            Resources.UnloadUnusedAssets();
        }
    }

    public void MostrarFondo(string imagenbundle)
    {
        ResetColorFondo();
        UIAssetBundleTexture abtxt = spFondo.GetComponent<UIAssetBundleTexture>();
        if (abtxt != null)
        {
            NGUITools.SetActive(spFondo.gameObject, true);
            abtxt.Load(abtxt.BundleName, imagenbundle);
        }
    }

    public void MostrarFondo(string nombrebundle, string imagenbundle)
    {
        ResetColorFondo();
        UIAssetBundleTexture abtxt = spFondo.GetComponent<UIAssetBundleTexture>();
        if (abtxt != null)
        {
            NGUITools.SetActive(spFondo.gameObject, true);
            abtxt.Load(nombrebundle, imagenbundle);
        }
    }

    public void MostrarFondo()
    {
        ResetColorFondo();
        NGUITools.SetActive(spFondo.gameObject, true);
    }

    public void OcultarFondo()
    {
        NGUITools.SetActive(spFondo.gameObject, false);
        ResetColorFondo();
        
    }

    /// <summary>
    /// Draws the black pixel at 0.75 alpha as a dimming backdrop.
    /// </summary>
    public void MostrarFondoNegroAlpha(){
        ResetColorFondo();
        MostrarFondo(pixelNegro);
        spFondo.alpha = 0.75f;
    }

    /// <summary>
    /// Tints the white pixel so the background becomes a flat colour c.
    /// </summary>
    public void MostrarFondoColor(Color c){
        MostrarFondo(pixelBlanco);
        spFondo.color = c;
    }

    /// <summary>
    /// Resets the tint so a colour from MostrarFondoColor does not carry over to the next
    /// background.
    /// </summary>
    private void ResetColorFondo()
    {
        spFondo.color = Color.white;
    }
}

/// <summary>
/// Inspector entry pairing a message panel type with its panel; Awake turns the list into the
/// lookup.
/// </summary>
[Serializable]
public class ParejaPaneleMensaje
{
    public TiposPanelesMensajes tipo;
    public GUIPanelesFront panel;
}
