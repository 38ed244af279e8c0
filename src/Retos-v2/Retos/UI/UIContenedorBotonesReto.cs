/*
 * Drives the two-option challenge panel: option labels and icons, ability radials, sparkles, the
 * event timer, the sliding precision marker, the free-kick power and precision tweens, and the
 * score readouts. Most show and hide work goes through UtilidadesNGUI.PlayAllTweens, whose
 * returned duration callers use to wait or to schedule deactivation. Radial fills are derived from
 * a play's ability names in ActualizarBotonRadial, which feeds UIBotonRadialReto.Actualizar.
 * Button presses are forwarded as Unity messages to ReceptorEventos. The height-shift methods edit
 * tween endpoints in place, so they must be called in matched pairs.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class UIContenedorBotonesReto : MonoBehaviour 
{
    public GameObject ContenedorMarcador;
    public GameObject LabelOpcion1;
    public GameObject LabelOpcion2;
    public GameObject FlechaIzquierda;
    public GameObject FlechaDerecha;
    public UIBotonRadialReto BotonOpcion1;
    public UIBotonRadialReto BotonOpcion2;
    public GameObject IconoOpcion1;
    public GameObject IconoOpcion2;

    public ContenedorDestellos  DestellosIzquierda;
    public ContenedorDestellos DestellosDerecha;
    public UILabel LabelNumerosOpcion1;
    public UILabel LabelNumerosOpcion2;
    public UIResultadoJugada ResultadoJugada1;
    public UIResultadoJugada ResultadoJugada2;

    public TweenPosition MarcadorPrecision;
    /// <summary>
    /// Vertical offset added to, and later subtracted from, every tween in TweensModificadosAltura.
    /// </summary>
    public float ModAlturaTweens = -35f;
    public TweenPosition[] TweensModificadosAltura;

    public UILabel TemporizadorEvento;
    public Color ColorLabelNoPulsado;
    public Color ColorLabelPulsado;

    public GameObject ContenedorNarracion;


    public GameObject ContenedorFaltaPotencia;
    public GameObject ContenedorFaltaPrecision;
    public Texture2D IconoFaltaPotencia;
    public Texture2D IconoFaltaPrecision;
    public UITweener[] TweensPrecisionFalta;
    public UITweener TweenFuerzaFalta;

    public Texture2D IconoPenaltyIzquierda;
    public Texture2D IconoPenaltyDerecha;

    public GameObject ReceptorEventos;
    public string MensajeBotonIzquierdo ;
    public string MensajeBotonDerecho;



	void Start () 
    {

	}

    /// <summary>
    /// Waits t seconds and then hides obj. Animar uses it to switch the panel off once its hide
    /// tweens have finished.
    /// </summary>
    IEnumerator Desactivar(GameObject obj, float t){
        yield return new WaitForSeconds(t);
        NGUITools.SetActive(obj, false);
    }

    public void Activar(bool activ = true)
    {
        NGUITools.SetActive(gameObject, activ);
        DesactivarDestellos();
    }

    /// <summary>
    /// true shows the panel and plays its tweens forward. false plays them backward and hides the
    /// panel when they end. Returns the tween duration in seconds.
    /// </summary>
    public float Animar(bool direccion)
    {
        // The object is switched on first so that its tweens can run when showing.
        if(direccion)
            NGUITools.SetActive(gameObject, true);
        float t =  UtilidadesNGUI.PlayAllTweens(gameObject, direccion, false,2);
        // StartCoroutine fails on an inactive object, so deactivation is scheduled only while the
        // panel is active.
        if(!direccion &&  gameObject.activeSelf &&  gameObject.activeInHierarchy)
            StartCoroutine(Desactivar(gameObject, t));
        return t;
    }

    /// <summary>
    /// Fills the button radial with animation and shows the label. When the icon has a
    /// UIRemoteTexture, the image is loaded from Config.CDN.
    /// </summary>
    void MostrarJugadaBoton(UIBotonRadialReto Boton, GameObject IconoOpcion, GameObject LabelOpcion, string texto, Config.Jugada jugada, ImagenCacheable imagen) 
    {
        ActualizarBotonRadial(Boton, jugada, true);
        MostrarOpcionTexto(LabelOpcion, texto);
        
        NGUITools.SetActive(IconoOpcion, true);
		
		UIRemoteTexture urt = IconoOpcion.GetComponent<UIRemoteTexture>();
		
		if(urt != null)
			urt.LoadTexture(Config.CDN, imagen);
        
        UtilidadesNGUI.PlayAllTweensNoRec(IconoOpcion, true, false);
    }

    /// <summary>
    /// Same steps, but the given texture goes straight onto the icon's UITexture.
    /// </summary>
    void MostrarJugadaBoton(UIBotonRadialReto Boton, GameObject IconoOpcion, GameObject LabelOpcion, string texto, Config.Jugada jugada, Texture2D textura) 
    {
        ActualizarBotonRadial(Boton, jugada, true);
        MostrarOpcionTexto(LabelOpcion, texto);
        
        NGUITools.SetActive(IconoOpcion, true);
        
        UITexture uit = IconoOpcion.GetComponent<UITexture>();
        
        if(uit != null)
            uit.mainTexture = textura;
        
        UtilidadesNGUI.PlayAllTweensNoRec(IconoOpcion, true, false);
    }

    /// <summary>
    /// Same steps, but the icon texture is picked from Resources according to the play's abilities.
    /// </summary>
    void MostrarJugadaBoton(UIBotonRadialReto Boton, GameObject IconoOpcion, GameObject LabelOpcion, string texto, Config.Jugada jugada) 
    {
        ActualizarBotonRadial(Boton, jugada, true);
        MostrarOpcionTexto(LabelOpcion, texto);
        NGUITools.SetActive(IconoOpcion, true);
        UITexture uit = IconoOpcion.GetComponent<UITexture>();

        if(uit != null)
        {
            List<string> lstAbs = new List<string>();

            // This fixed order sets the texture name. Moral is not part of it.
            string[] habs = new string[]{"ataque","defensa","velocidad","tecnica"};

            foreach(string habilidad in habs)
            {
                
                // Only presence counts, so a repeated ability still adds a single code.
                string[] habs2 = Array.FindAll<string>(jugada.habilidades, obj => obj == habilidad);



                if(habs2.Length > 0){
                    switch(habilidad){
                    case "ataque":lstAbs.Add("at"); break;
                    case "defensa":lstAbs.Add("df"); break;
                    case "velocidad":lstAbs.Add("vl"); break;
                    case "tecnica":lstAbs.Add("tc");break;
                    }


                }

            }


            // For habilidades {"tecnica","ataque"} the codes come out as "at" then "tc", and
            // "Texturas/at_tc" is loaded. With no matching ability, the icon keeps its previous
            // texture.
            if(lstAbs.Count > 0){
                string txt = string.Join("_",lstAbs.ToArray());
                uit.mainTexture = Resources.Load<Texture2D>("Texturas/"+txt);
            }

        }

        UtilidadesNGUI.PlayAllTweensNoRec(IconoOpcion, true, false);
    }

    public void MostrarJugadaBoton1(string texto, Config.Jugada jugada, Texture2D textura)
    {
        MostrarJugadaBoton(BotonOpcion1, IconoOpcion1, LabelOpcion1, texto, jugada, textura);
    }

    public void MostrarJugadaBoton2(string texto, Config.Jugada jugada, Texture2D textura)
    {
        MostrarJugadaBoton(BotonOpcion2, IconoOpcion2, LabelOpcion2, texto, jugada, textura);
    }

    /// <summary>
    /// Shows the play on the left button, with the icon chosen from the play's abilities.
    /// </summary>
    public void MostrarJugadaBoton1(string texto, Config.Jugada jugada, ImagenCacheable textura)
    {
        MostrarJugadaBoton(BotonOpcion1, IconoOpcion1, LabelOpcion1, texto, jugada);
    }

    public void MostrarJugadaBoton2(string texto, Config.Jugada jugada, ImagenCacheable textura)   
    {
        MostrarJugadaBoton(BotonOpcion2, IconoOpcion2, LabelOpcion2, texto, jugada);
    }

    /// <summary>
    /// Non-empty text is upper-cased into the child label and its tweens play forward. Null or
    /// empty text plays them backward to hide the label and leaves the old text in place.
    /// </summary>
    void MostrarOpcionTexto(GameObject LabelOpcion, string opcion)
    {
        if(!string.IsNullOrEmpty(opcion))
        {
            LabelOpcion.GetComponentInChildren<UILabel>().text = opcion.ToUpper();
            UtilidadesNGUI.PlayAllTweens(LabelOpcion, true, false);
        }
        else
            UtilidadesNGUI.PlayAllTweens(LabelOpcion, false, false);
    }

    public void MostrarOpcion1(string opcion1)
    {
        MostrarOpcionTexto(LabelOpcion1, opcion1);
    }

    public void MostrarOpcion2(string opcion2)
    {
        MostrarOpcionTexto(LabelOpcion2, opcion2);
    }

    public void OcultarIconosAccion()
    {
        OcultarIconoAccion1();
        OcultarIconoAccion2();
    }

    public void OcultarIconoAccion1()
    {
        UtilidadesNGUI.PlayAllTweens(IconoOpcion1, false, false);
    }

    public void OcultarIconoAccion2()
    {
        UtilidadesNGUI.PlayAllTweens(IconoOpcion2, false, false);
    }

    public void ActualizarTemporizadorEvento(bool punch, float segundos, float t_respuesta, AudioClip punchaudio = null)
    {
            // Negative time shows as zero. 2.5 shows as "2.500''", with three decimals and two
            // apostrophes.
            TemporizadorEvento.text = string.Format("{0:F3}''", Mathf.Max(segundos,0));

            // punch gives the label a 0.5 s scale punch and plays the clip when one is given.
            if(punch)
            {
                iTween.PunchScale(TemporizadorEvento.gameObject,new Vector3(10f,10f,0), 0.5f);
                if(punchaudio != null) NGUITools.PlaySound(punchaudio);
            }
    }

    public void PulsarTemporizadorEvento()
    {
        TemporizadorEvento.color = ColorLabelPulsado;
        TemporizadorEvento.alpha = 255f;
    }

    public void MostrarFlechas(bool show)
    {
        NGUITools.SetActive(FlechaIzquierda, show);
        NGUITools.SetActive(FlechaDerecha, show);
        if(show)
        {
            // The arrow tweens restart from their beginning every time the arrows are shown.
            UtilidadesNGUI.PlayAllTweens(FlechaDerecha,true, true);
            UtilidadesNGUI.PlayAllTweens(FlechaIzquierda,true, true);
        }
    }

    /// <summary>
    /// Showing restores the timer colour, puts the precision marker back at x 0 and starts it
    /// moving. Showing and hiding both play the narration and arrow tweens. Returns the narration
    /// tween duration.
    /// </summary>
    public float MostrarMarcadorTiempo(bool show)
    {
        if(show)
        {
            TemporizadorEvento.color = ColorLabelNoPulsado;
            TemporizadorEvento.alpha = 255f;

            MarcadorPrecision.enabled = true;

            MarcadorPrecision.Reset();

            // x is zeroed on both the tween's position and the transform, so the marker starts
            // from the centre.
            Vector3 v3 = MarcadorPrecision.position;
            v3.x = 0f;
            MarcadorPrecision.position = v3;

            v3 = MarcadorPrecision.gameObject.transform.localPosition;
            v3.x = 0f;
            MarcadorPrecision.gameObject.transform.localPosition = v3;

            MarcadorPrecision.PlayForward();
        }

        float t1 = UtilidadesNGUI.PlayAllTweens(ContenedorNarracion, show, false);

        UtilidadesNGUI.PlayAllTweens(FlechaDerecha, show, false);
        UtilidadesNGUI.PlayAllTweens(FlechaIzquierda, show, false);
        return t1;
    }

    /// <summary>
    /// Precision is 100 at the centre and falls linearly with distance, measured against the
    /// shorter of the two tween ends. With from.x -200, to.x 200 and the marker at 50, the ratio is
    /// 0.25 and the result is 75. Past the shorter end the result goes negative.
    /// </summary>
    public float GetPrecision()
    {
        float absmax = Mathf.Min(Mathf.Abs(MarcadorPrecision.from.x), Mathf.Abs(MarcadorPrecision.to.x));

        float precision_percent = Mathf.Abs(MarcadorPrecision.position.x)/ absmax;

        float precision = (1 - precision_percent) * 100f;

        return precision; 
    }

    public void LimpiarRadiales(bool anim = true)
    {
        ActualizarRadialIzquierdo(null, anim);
        ActualizarRadialDerecho(null, anim);
    }

    public void ActualizarRadialIzquierdo(Config.Jugada jugada, bool anim)
    {
        ActualizarBotonRadial(BotonOpcion1,jugada, anim);
    }

    public void ActualizarRadialDerecho(Config.Jugada jugada, bool anim)
    {
        ActualizarBotonRadial(BotonOpcion2,jugada, anim);
    }

    /// <summary>
    /// A null button does nothing, and a null play empties all five radials.
    /// </summary>
    void ActualizarBotonRadial(UIBotonRadialReto boton, Config.Jugada jugada, bool anim)
    {

        UIBotonRadialReto botonReto = boton;

        if(botonReto == null)
            return;
        
        if(jugada != null)
        {
            int abilities = 0;
            float ataque = 0f;
            float defensa = 0f;
            float moral = 0f;
            float tecnica = 0f;
            float velocidad = 0f;

            // Removing before adding logs a repeated ability and keeps one entry. Add alone would
            // throw on the duplicate.
            Dictionary<string,bool> unicas = new Dictionary<string, bool>();

            foreach(string a in jugada.habilidades){
                if(unicas.Remove(a)){
                    PRINOTRADebug.LogWarning("Ojo! Habilidad " + a + " duplicada para la jugada " + jugada.idjugada);
                }   
                unicas.Add(a,true);
            }


            // Each ability present gets the running count, so the fills stack. With ataque,
            // velocidad and tecnica the values are 1, 2 and 3, and after dividing by 3 the fills
            // are 1/3, 2/3 and 1. The last ability present in this order always fills fully.
            if(unicas.ContainsKey("ataque")){ abilities++; ataque = abilities;}
            if(unicas.ContainsKey("defensa")){ abilities++; defensa = abilities;} 
            if(unicas.ContainsKey("moral")){ abilities++; moral = abilities;} 
            if(unicas.ContainsKey("velocidad")){ abilities++; velocidad = abilities;}
            if(unicas.ContainsKey("tecnica")){ abilities++; tecnica = abilities;} 

            float div = 0f;


            // With no recognised ability, div stays zero and every fill is zero.
            if(abilities != 0){
                div = 1f/abilities;
            }
            
            
            botonReto.Actualizar(ataque*div, defensa*div, moral*div, tecnica*div, velocidad*div, anim);

        }
        else
        {
            botonReto.Actualizar(0,0,0,0,0, anim);   
        }
    }

    public void DesactivarDestellos()
    {
        DestellosDerecha.Desactivar();
        DestellosIzquierda.Desactivar();
    }

    public void ActivarDestelloIzq(Config.Jugada jugada)
    {
        ActivarDestello(DestellosIzquierda, jugada);
    }

    public void ActivarDestelloDer(Config.Jugada jugada)
    {
        ActivarDestello(DestellosDerecha, jugada);
    }

    /// <summary>
    /// Lights one sparkle per ability named in the play and ignores any other names. A null play
    /// lights only the attack sparkle.
    /// </summary>
    void ActivarDestello(ContenedorDestellos destello, Config.Jugada jugada )
    {
        bool destackta = false;
        bool destdefen = false;
        bool destmoral = false;
        bool destvelo = false;
        bool desttecn = false;


        if(jugada != null)
        {
        


            for(int i = 0; i < jugada.habilidades.Length; i++)
            {
                switch(jugada.habilidades[i])
                {
                case "ataque":destackta = true; break;
                case "defensa":destdefen = true; break;
                case "velocidad":destvelo = true; break;
                case "tecnica":desttecn = true; break;
                case "moral": destmoral = true; break;
                }
            }
            
        }
        else
            destackta = true;

        destello.Activar(destackta, destdefen, destmoral, destvelo, desttecn);

    }

    /// <summary>
    /// Shifts both ends of each tween by ModAlturaTweens, so with -35 a from.y of 0 becomes -35.
    /// Every call shifts again, so pair each call with RecuperarAlturaTweensPrecision.
    /// </summary>
    public void ModificarAlturaTweensPrecision()
    {
        foreach(TweenPosition t in TweensModificadosAltura)
        {
            t.from.y = t.from.y + ModAlturaTweens;
            t.to.y = t.to.y + ModAlturaTweens;
        }
    }

    /// <summary>
    /// Exact inverse of ModificarAlturaTweensPrecision.
    /// </summary>
    public void RecuperarAlturaTweensPrecision()
    {
        foreach(TweenPosition t in TweensModificadosAltura)
        {
            t.from.y = t.from.y - ModAlturaTweens;
            t.to.y = t.to.y - ModAlturaTweens;
        }
    }

    public void MostrarFuerzaFalta(bool mostrar)
    {
        NGUITools.SetActive(ContenedorFaltaPotencia, mostrar);
    }

    public void MostrarPrecisionFalta(bool mostrar)
    {
        NGUITools.SetActive(ContenedorFaltaPrecision, mostrar);
    }
    public float AnimarFuerzaFalta(bool direc)
    {
       return UtilidadesNGUI.PlayAllTweens(ContenedorFaltaPotencia, direc, true, 2);
    }

    public float AnimarPrecisionFalta(bool direc)
    {
        return UtilidadesNGUI.PlayAllTweens(ContenedorFaltaPrecision, direc, true, 2);
    }

    /// <summary>
    /// Each tween is enabled, jumped to a random point in its cycle and given the new duration, so
    /// the moving indicators start at unpredictable places. fuerza and precision are durations in
    /// seconds.
    /// </summary>
    public void ResetTweensFalta(float fuerza, float precision)
    {
        foreach(UITweener t in TweensPrecisionFalta){
            t.enabled = true;
            t.Sample(UnityEngine.Random.Range(0f,1f), false);
            t.duration = precision;
        }

        TweenFuerzaFalta.duration = fuerza;
        TweenFuerzaFalta.enabled = true;
        TweenFuerzaFalta.Sample(UnityEngine.Random.Range(0f,1f),false);

    }

    /// <summary>
    /// Tween progress scaled to the range 0 to 100.
    /// </summary>
    public float GetValorFuerzaFalta()
    {
        return TweenFuerzaFalta.tweenFactor * 100f;
    }

    /// <summary>
    /// Averages the precision tweens' factors, maps the average to -1..1 and scores how close it is
    /// to the middle. Factors 0.4 and 0.6 average 0.5 and give 100, and an average of 0.75 gives
    /// 50. An empty array gives 0.
    /// </summary>
    public float GetValorPrecisionFalta() 
    {
        float valor = 0f;
        foreach(UITweener t in TweensPrecisionFalta)
        {
            valor += t.tweenFactor;
        }
        if(TweensPrecisionFalta.Length > 0)
            valor /= TweensPrecisionFalta.Length;

        valor = (valor * 2) -1 ;

        float precision = (1- Mathf.Abs(valor)) * 100f;

        return precision;
    }


    
    
    /// <summary>
    /// Shows the post-bonus score against the rival's, punches the label, and clears the text after
    /// 1.25 s.
    /// </summary>
    IEnumerator RutinaNumeros(UILabel label, int puntos_prebonus, int puntos_postbonus, int puntos_rival)
    {
        int pfinal = puntos_postbonus;
        int prival = puntos_rival;

        label.text = pfinal.ToString () + " vs " + prival.ToString ();
        iTween.PunchScale(label.gameObject, new Vector3(32f,32f,0), 0.8f);
        yield return new WaitForSeconds(1.25f);
        label.text = string.Empty;
    }

    public void ActivarNumeros(UILabel label, int prebonus, int postbonus, int rival)
    {
        StartCoroutine(RutinaNumeros(label, prebonus, postbonus, rival));
    }

    /// <summary>
    /// Adds a precision bonus before showing the result: above 90 adds 5, above 50 adds 3, above 20
    /// adds 1, and anything else adds nothing. With precision 75 and postbonus 10, 13 is shown. The
    /// bounds are strict, so exactly 90 adds 3.
    /// </summary>
    public void MostrarResultadoJugada1(Config.Jugada jugada, int prebonus, int postbonus, int rival, int precisison = 0)
    {
        int bonus_precision = 0;

        if(precisison > 90f)
        {
            bonus_precision += 5;
        }
        else if(precisison > 50f)
        {
            bonus_precision += 3;
        }
        else if(precisison > 20f)
        {
            bonus_precision += 1;
        }
        ResultadoJugada1.Mostrar(jugada, prebonus, postbonus+bonus_precision, rival);
    }

    /// <summary>
    /// Same bonus rule as MostrarResultadoJugada1, applied to the second result.
    /// </summary>
    public void MostrarResultadoJugada2(Config.Jugada jugada, int prebonus, int postbonus, int rival, int precisison = 0)
    {
        int bonus_precision = 0;
        
        if(precisison > 90f)
        {
            bonus_precision += 5;
        }
        else if(precisison > 50f)
        {
            bonus_precision += 3;
        }
        else if(precisison > 20f)
        {
            bonus_precision += 1;
        }

        ResultadoJugada2.Mostrar(jugada, prebonus, postbonus + bonus_precision, rival);
    }

    public void BotonIzquierdoPulsado()
    {
        // DontRequireReceiver means no error is raised when the receiver has no method by that
        // name.
        if(ReceptorEventos != null)
         ReceptorEventos.SendMessage(MensajeBotonIzquierdo, SendMessageOptions.DontRequireReceiver);
    }

    public void BotonDerechoPulsado()
    {
        if(ReceptorEventos != null)
        ReceptorEventos.SendMessage(MensajeBotonDerecho, SendMessageOptions.DontRequireReceiver);
    }

    /// <summary>
    /// Moves the corner precision value by one step and clamps it to -1..1. tiempos needs at least
    /// one entry. The rate is 1/tiempos[0] when no button is held; holding left makes it 1/t2 and
    /// holding right -1/t2, where t2 is tiempos[1] or 1. The step is rate times delta, with its
    /// sign flipped when is_derecha is false. For example, prev 0.5 with tiempos {2}, delta 0.1,
    /// is_derecha true and nothing held gives 0.55.
    /// </summary>
    public float CalcularPrecisionCorner(float precision_anterior, float[] tiempos, float t_acumulado, float t_total, float delta, bool is_derecha, bool izq_pulsado, bool der_pulsado)
    {

        float prev = precision_anterior;
        float precision = 0f;
        float dir = is_derecha ? +1f : -1f;

        precision = 1/tiempos[0];

        float t2 = tiempos.Length > 1 ? tiempos[1] : 1f;

        if(izq_pulsado)
            precision = + 1/t2;
        else if(der_pulsado )
            precision = - 1/t2;



        prev += precision * delta * dir;

        if(prev > 1)
            return 1;
        else if(prev < -1)
            return -1;
        else
            return prev;
    }
}
