/*
 * Level-up screen state. BeginState hides both panels, shows a loading overlay and checks for an
 * interstitial ad. Update then waits until player data has no pending requests, and plays the
 * level-up animation when NuevoNivel is set or goes straight to the skill-point panel. OnContinuar
 * moves from the animation to the points panel and from there back to EstadoReturn.
 */
using System.Collections;
using UnityEngine;

public class GUISubidaNivel : GUIEstadoBase
{
    public GameObject plSubidaNivel;
    public GameObject plMejoraPuntos;
    public GameObject btnNext;

    public int NuevoNivel = 0;
    public int ViejoNivel = 0;
    public string EstadoReturn;

    public Camera CamaraPrincipal;
    public Camera CamaraPJ;
    public UITexture TexturaPJ;
    /// <summary>
    /// True from BeginState until Update has picked which panel to show.
    /// </summary>
    bool cargando = false;

    /// <summary>
    /// Set once the points panel is showing, so that OnContinuar leaves the state instead of
    /// opening the panel again.
    /// </summary>
    bool RepartiendoPuntos = false;

    public EfectosSubidaNivel SubidaNivel;

    public override void BeginState()
    {
        base.BeginState();
        CamaraPrincipal.enabled = false;
        CamaraPJ.enabled = false;

        OcultarTodo();
        pnFullScreen.ShowLoading(true);
        cargando = true;

        AdManager.CheckInterstitial("SubidaNivel");
    }

    public override void EndState()
    {
        base.EndState();

        CamaraPrincipal.enabled = true;

        // Reset so the next entry shows only the points panel unless a caller sets a new level
        // first.
        NuevoNivel = 0;

        if (CamaraPJ != null)
        {
            // The render texture created in MostrarPanelPuntos is detached and destroyed here, so
            // each entry builds a fresh one.
            RenderTexture rt = CamaraPJ.targetTexture;
            CamaraPJ.targetTexture = null;
            if (rt != null)
            {
                GameObject.DestroyImmediate(rt);
            }

            CamaraPJ.enabled = false;
            TexturaPJ.mainTexture = null;
            CamaraPJ.enabled = false;
        }
    }

    public override void Update()
    {
        base.Update();

        if (cargando && !DatosJugador.ObtenerDatosJugador().ResolviendoPeticiones)
        {
            if (NuevoNivel != 0)
            {
                MostrarSubidaNivel();
            }
            else
            {
                MostrarPanelPuntos();
            }

            cargando = false;
            pnFullScreen.ShowLoading(false);
        }
    }

    public void OcultarTodo()
    {
        NGUITools.SetActive(plMejoraPuntos, false);
        NGUITools.SetActive(plSubidaNivel, false);
    }

    public void MostrarSubidaNivel()
    {
        NGUITools.SetActive(plMejoraPuntos, false);
        NGUITools.SetActive(plSubidaNivel, true);
        NGUITools.SetActive(btnNext, false);
        StartCoroutine(AnimarNivel());
    }

    public void MostrarPanelPuntos()
    {
        if (CamaraPJ != null)
        {
            CamaraPJ.enabled = true;
            // 1024x1024 target with a 16-bit depth buffer; the character camera draws into it and
            // TexturaPJ shows it inside the UI.
            RenderTexture rtt = new RenderTexture(1024, 1024, 16, RenderTextureFormat.ARGB32);
            rtt.name = name;
            rtt.Create();
            CamaraPJ.targetTexture = rtt;
            CamaraPJ.rect = new Rect(0, 0, 1, 1);
            TexturaPJ.mainTexture = rtt;
        }
        ControlesJugador controles = SubidaNivel.Jugador.GetComponentInChildren<ControlesJugador>();
        if (controles != null)
        {
            controles.CambiarZoom(EPosicionesCamaraJugador.General, true);
            controles.SetRotacion(180f);
        }
        NGUITools.SetActive(plMejoraPuntos, true);
        NGUITools.SetActive(plSubidaNivel, false);

        pnFullScreen.MostrarFondoNegroAlpha();

        RepartiendoPuntos = true;
    }

    public void OnContinuar()
    {
        if (RepartiendoPuntos)
        {
            StateManager.Instance.currentState = EstadoReturn;
            RepartiendoPuntos = false;
        }
        else
        {
            SubidaNivel.ResetStatus();
            MostrarPanelPuntos();
        }
    }

    IEnumerator AnimarNivel()
    {
        SubidaNivel.gameObject.SetActive(true);

        SubidaNivel.NivelAntiguo = ViejoNivel;
        SubidaNivel.NivelNuevo = NuevoNivel;
        SubidaNivel.PanelesFS = pnFullScreen;
        // Points scale with the levels gained: going from 3 to 5 with 3 points per level gives 6.
        SubidaNivel.PuntosHabilidad = (NuevoNivel - ViejoNivel) * Config.Configuracion.puntoshabilidadnivel;

        SubidaNivel.Play();

        yield break;
    }
}
