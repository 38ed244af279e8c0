/*
 * A gift box in the scene. Start picks one random colour pair for box and ribbon and tweens the
 * box straight down to the base height. After CaidaCompletada runs, the box shakes every 2 s until
 * it is marked as placing again. Opening stops the shake, plays the opening clip and calls back
 * after the clip's length. CrearHud attaches a HUD that follows the box and is wired to open it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PaqueteRegalo : MonoBehaviour
{
    /// <summary>
    /// Target height of the fall. GUIPrincipalVisitas also uses this height and the depth below to
    /// rebuild saved gifts.
    /// </summary>
    public static float alturaBase = 0.5f;
    public static float profundidadBase = -6f;

    public List<Renderer> partesCaja;
    public List<Renderer> partesLazo;

    public GameObject PrefabHud;

    public float speed = 10.0f;
    public bool isColocando = true;

    /// <summary>
    /// This array and coloresLazo are paired by index and must keep the same length. The random
    /// index runs from 0 to 5.
    /// </summary>
    private static Color[] coloresCaja = new Color[]
    {
        new Color(1f, 0.79f, 0.38f),
        new Color(0.21f, 0.84f, 1f),
        new Color(1f, 0.21f, 0.41f),
        new Color(0.27f, 0.27f, 0.27f),
        new Color(0.27f, 0.27f, 0.27f),
        new Color(0.27f, 0.27f, 0.27f)
    };
    private static Color[] coloresLazo = new Color[]
    {
        new Color(0.4f, 0.4f, 0.4f),
        new Color(0.4f, 0.4f, 0.4f),
        new Color(0.4f, 0.4f, 0.4f),
        new Color(1f, 0.8f, 0.29f),
        new Color(0f, 0.78f, 1f),
        new Color(0.57f, 1f, 0.4f)
    };

    void Start()
    {
        int random = Random.Range(0, coloresCaja.Length);

        Color colorCaja = coloresCaja[random];
        Color colorLazo = coloresLazo[random];

        foreach (Renderer parte in partesCaja)
        {
            // In Unity, Renderer.materials returns this renderer's own material instances, so
            // recolouring does not change other boxes.
            foreach (Material mat in parte.materials)
            {
                mat.color = colorCaja;
            }
        }
        foreach (Renderer parte in partesLazo)
        {
            foreach (Material mat in parte.materials)
            {
                mat.color = colorLazo;
            }
        }
        isColocando = true;
        TweenPosition t = GetComponent<TweenPosition>();
        if (t != null)
        {
            // The tween keeps x and z and only drops y. For example, a box spawned at y 3 falls to
            // 0.5.
            t.from = transform.position;
            t.to = new Vector3(transform.position.x, alturaBase, transform.position.z);
            t.PlayForward();
        }
    }


    private void CaidaCompletada()
    {
        isColocando = false;
        PlayAnimacionStandby();
    }

    public delegate void Abrir(Regalo regalo);
    public void PlayAnimacionAbrir(Abrir cbAbrir, Regalo regalo)
    {
        Animation anim = GetComponent<Animation>();
        if (anim != null)
        {
            // Stopping by name works here because Standby is started by name in
            // PlayAnimacionStandby.
            StopCoroutine("Standby");
            anim.Play("abriendose");
            // The callback is delayed by the length of the opening clip.
            StartCoroutine(CallbackApertura(anim.GetClip("abriendose").length, cbAbrir, regalo));
        }
    }

    private IEnumerator CallbackApertura(float time, Abrir cbAbrir, Regalo regalo)
    {
        yield return new WaitForSeconds(time);
        if (cbAbrir != null)
        {
            cbAbrir(regalo);
        }
    }

    public void PlayAnimacionStandby()
    {
        Animation anim = GetComponent<Animation>();
        StartCoroutine("Standby", anim);
    }

    private IEnumerator Standby(Animation animaciones)
    {
        // A random delay of 0.1 to 1 s staggers the shaking of different boxes.
        yield return new WaitForSeconds(Random.Range(0.1f, 1f));
        // The loop ends once isColocando becomes true again.
        while (!isColocando)
        {
            if (animaciones != null)
            {
                animaciones.Play("temblor");
            }
            yield return new WaitForSeconds(2f);
        }
    }

    /// <summary>
    /// Adds the HUD under parent, makes it track this box through the scene camera, and gives it
    /// the box, the master screen and the gift to open.
    /// </summary>
    public void CrearHud(GameObject parent, Camera CamaraHUD, Camera CamaraEscena, GUIPrincipal Master, Regalo regalo)
    {
        GameObject ga = NGUITools.AddChild(parent, PrefabHud);
        UnitHUD hud = ga.GetComponent<UnitHUD>();
        if (hud != null)
        {
            hud.GameCamera = CamaraEscena;
            hud.target = gameObject.transform;
        }
        HudRegaloHome nombre = ga.GetComponent<HudRegaloHome>();
        if (nombre != null)
        {
            nombre.Paquete = this;
            nombre.Master = Master;
            nombre.regalo = regalo;
        }
    }
}
