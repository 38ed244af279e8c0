// Stand-in for iTween (Bob Berkebile's tweening library): a small working replacement with the calls the
// game makes (MoveTo, ValueTo, PunchScale, PunchPosition, Hash, EaseType). As in iTween, each call adds an
// iTween component to the target that runs every frame for "time" seconds (after "delay"), moving the
// target (or feeding "onupdate"), then sends "oncomplete" to "oncompletetarget" (or the target) and
// removes itself. A new tween of the same kind on the same object replaces the running one.
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
    public enum EaseType
    {
        easeInQuad, easeOutQuad, easeInOutQuad,
        easeInCubic, easeOutCubic, easeInOutCubic,
        easeInQuart, easeOutQuart, easeInOutQuart,
        easeInQuint, easeOutQuint, easeInOutQuint,
        easeInSine, easeOutSine, easeInOutSine,
        easeInExpo, easeOutExpo, easeInOutExpo,
        easeInCirc, easeOutCirc, easeInOutCirc,
        linear, spring,
        easeInBounce, easeOutBounce, easeInOutBounce,
        easeInBack, easeOutBack, easeInOutBack,
        easeInElastic, easeOutElastic, easeInOutElastic,
        punch
    }

    private enum Tipo { Mover, Valor, PunchEscala, PunchPosicion }

    private const float TiempoPorDefecto = 1f;
    private const EaseType EasePorDefecto = EaseType.easeOutExpo;

    private Tipo tipo;
    private Hashtable args;
    private float tiempo, retraso, transcurrido;
    private EaseType ease;
    private bool iniciado, terminado, local;
    private Vector3 inicio, fin, golpe;
    private float desde, hasta;

    // ---- API de iTween ----

    public static Hashtable Hash(params object[] args)
    {
        var tabla = new Hashtable(args.Length / 2);
        if (args.Length % 2 != 0)
        {
            Debug.LogError("Tween Error: Hash requires an even number of arguments!");
            return null;
        }
        for (int i = 0; i < args.Length - 1; i += 2)
            tabla.Add(args[i], args[i + 1]);
        return tabla;
    }

    public static void MoveTo(GameObject target, Hashtable args)
    {
        Lanzar(target, Tipo.Mover, args);
    }

    public static void ValueTo(GameObject target, Hashtable args)
    {
        Lanzar(target, Tipo.Valor, args);
    }

    public static void PunchScale(GameObject target, Vector3 amount, float time)
    {
        Lanzar(target, Tipo.PunchEscala, Hash("amount", amount, "time", time));
    }

    public static void PunchPosition(GameObject target, Vector3 amount, float time)
    {
        Lanzar(target, Tipo.PunchPosicion, Hash("amount", amount, "time", time));
    }

    // ---- Puesta en marcha ----

    private static void Lanzar(GameObject target, Tipo tipo, Hashtable argumentos)
    {
        if (target == null)
            return;
        var limpios = new Hashtable();
        if (argumentos != null)
            foreach (DictionaryEntry e in argumentos)
                limpios[e.Key.ToString().ToLowerInvariant()] = e.Value;

        // El nuevo tween sustituye al del mismo tipo que siga en marcha (un punch deja antes el objeto como estaba).
        foreach (iTween anterior in target.GetComponents<iTween>())
        {
            if (anterior != null && anterior.tipo == tipo && !anterior.terminado)
            {
                anterior.Restaurar();
                anterior.terminado = true;
                Destroy(anterior);
            }
        }

        iTween tween = target.AddComponent<iTween>();
        tween.tipo = tipo;
        tween.args = limpios;
        // Only time, delay, easetype and islocal are read here, along with the callback keys;
        // iTween's other keys, such as speed, looptype or ignoretimescale, are ignored, so a tween
        // always runs on scaled Time.deltaTime.
        tween.tiempo = Mathf.Max(0f, LeerFloat(limpios, "time", TiempoPorDefecto));
        tween.retraso = Mathf.Max(0f, LeerFloat(limpios, "delay", 0f));
        tween.ease = tipo == Tipo.PunchEscala || tipo == Tipo.PunchPosicion ? EaseType.punch : LeerEase(limpios);
        tween.local = limpios.ContainsKey("islocal") && Convert.ToBoolean(limpios["islocal"]);
    }

    private void Iniciar()
    {
        iniciado = true;
        switch (tipo)
        {
            case Tipo.Mover:
                inicio = local ? transform.localPosition : transform.position;
                fin = inicio;
                if (args.ContainsKey("position"))
                {
                    object p = args["position"];
                    fin = p is Transform ? (local ? ((Transform)p).localPosition : ((Transform)p).position) : (Vector3)p;
                }
                if (args.ContainsKey("x")) fin.x = LeerFloat(args, "x", fin.x);
                if (args.ContainsKey("y")) fin.y = LeerFloat(args, "y", fin.y);
                if (args.ContainsKey("z")) fin.z = LeerFloat(args, "z", fin.z);
                break;
            case Tipo.Valor:
                // Only numbers work here: iTween's ValueTo also tweens Vector3, Color and Rect
                // values, but Convert.ToSingle throws on those instead of tweening them.
                desde = LeerFloat(args, "from", 0f);
                hasta = LeerFloat(args, "to", 0f);
                break;
            case Tipo.PunchEscala:
                inicio = transform.localScale;
                golpe = (Vector3)args["amount"];
                break;
            case Tipo.PunchPosicion:
                inicio = transform.localPosition;
                golpe = (Vector3)args["amount"];
                break;
        }
        Avisar("onstart", null);
    }

    private void Update()
    {
        if (terminado)
            return;
        if (retraso > 0f)
        {
            retraso -= Time.deltaTime;
            if (retraso > 0f)
                return;
        }
        if (!iniciado)
            Iniciar();

        transcurrido += Time.deltaTime;
        float t = tiempo <= 0f ? 1f : Mathf.Clamp01(transcurrido / tiempo);
        Aplicar(t);

        if (t >= 1f)
        {
            terminado = true;
            Avisar("oncomplete", null);
            Destroy(this);
        }
    }

    private void Aplicar(float t)
    {
        switch (tipo)
        {
            case Tipo.Mover:
                Vector3 pos = new Vector3(Ease(ease, inicio.x, fin.x, t), Ease(ease, inicio.y, fin.y, t), Ease(ease, inicio.z, fin.z, t));
                if (local) transform.localPosition = pos; else transform.position = pos;
                break;
            case Tipo.Valor:
                float valor = Ease(ease, desde, hasta, t);
                Avisar("onupdate", valor);
                break;
            case Tipo.PunchEscala:
                transform.localScale = inicio + new Vector3(Punch(golpe.x, t), Punch(golpe.y, t), Punch(golpe.z, t));
                break;
            case Tipo.PunchPosicion:
                transform.localPosition = inicio + new Vector3(Punch(golpe.x, t), Punch(golpe.y, t), Punch(golpe.z, t));
                break;
        }
    }

    // Deja el objeto como estaba antes de un punch que no llegó al final.
    private void Restaurar()
    {
        if (!iniciado)
            return;
        if (tipo == Tipo.PunchEscala) transform.localScale = inicio;
        else if (tipo == Tipo.PunchPosicion) transform.localPosition = inicio;
    }

    // Llama a "onstart"/"onupdate"/"oncomplete": un delegado Action<object>, o el nombre de un método
    // que se envía con SendMessage a "<evento>target" (o al propio objeto) con "<evento>params" o el valor.
    private void Avisar(string evento, object valor)
    {
        if (!args.ContainsKey(evento) || args[evento] == null)
            return;
        object parametro = args.ContainsKey(evento + "params") ? args[evento + "params"] : valor;
        object callback = args[evento];
        var accion = callback as Action<object>;
        if (accion != null)
        {
            accion(parametro);
            return;
        }
        GameObject destino = args.ContainsKey(evento + "target") ? args[evento + "target"] as GameObject : null;
        if (destino == null)
            destino = gameObject;
        if (parametro != null)
            destino.SendMessage(callback.ToString(), parametro, SendMessageOptions.DontRequireReceiver);
        else
            destino.SendMessage(callback.ToString(), SendMessageOptions.DontRequireReceiver);
    }

    private static float LeerFloat(Hashtable args, string clave, float porDefecto)
    {
        if (!args.ContainsKey(clave) || args[clave] == null)
            return porDefecto;
        return Convert.ToSingle(args[clave], System.Globalization.CultureInfo.InvariantCulture);
    }

    private static EaseType LeerEase(Hashtable args)
    {
        if (!args.ContainsKey("easetype") || args["easetype"] == null)
            return EasePorDefecto;
        object e = args["easetype"];
        if (e is EaseType)
            return (EaseType)e;
        EaseType leido;
        return Enum.TryParse(e.ToString(), true, out leido) ? leido : EasePorDefecto;
    }

    // ---- Curvas (las de iTween / Robert Penner), t de 0 a 1 ----

    private static float Punch(float amplitud, float t)
    {
        if (t <= 0f || t >= 1f)
            return 0f;
        const float periodo = 0.3f;
        return amplitud * Mathf.Pow(2f, -10f * t) * Mathf.Sin(t * (2f * Mathf.PI) / periodo);
    }

    private static float Ease(EaseType tipo, float a, float b, float t)
    {
        float c = b - a;
        switch (tipo)
        {
            case EaseType.linear: return a + c * t;
            case EaseType.easeInQuad: return a + c * t * t;
            case EaseType.easeOutQuad: return a - c * t * (t - 2f);
            case EaseType.easeInOutQuad: return t < 0.5f ? a + c * 2f * t * t : a + c * (-2f * t * t + 4f * t - 1f);
            case EaseType.easeInCubic: return a + c * t * t * t;
            case EaseType.easeOutCubic: { float u = t - 1f; return a + c * (u * u * u + 1f); }
            case EaseType.easeInOutCubic: return t < 0.5f ? a + c * 4f * t * t * t : a + c * (1f + 4f * (t - 1f) * (t - 1f) * (t - 1f));
            case EaseType.easeInQuart: return a + c * t * t * t * t;
            case EaseType.easeOutQuart: { float u = t - 1f; return a - c * (u * u * u * u - 1f); }
            case EaseType.easeInOutQuart: return t < 0.5f ? a + c * 8f * t * t * t * t : a + c * (1f - 8f * (t - 1f) * (t - 1f) * (t - 1f) * (t - 1f));
            case EaseType.easeInQuint: return a + c * t * t * t * t * t;
            case EaseType.easeOutQuint: { float u = t - 1f; return a + c * (u * u * u * u * u + 1f); }
            case EaseType.easeInOutQuint: return t < 0.5f ? a + c * 16f * t * t * t * t * t : a + c * (1f + 16f * (t - 1f) * (t - 1f) * (t - 1f) * (t - 1f) * (t - 1f));
            case EaseType.easeInSine: return a + c * (1f - Mathf.Cos(t * Mathf.PI / 2f));
            case EaseType.easeOutSine: return a + c * Mathf.Sin(t * Mathf.PI / 2f);
            case EaseType.easeInOutSine: return a + c * 0.5f * (1f - Mathf.Cos(Mathf.PI * t));
            case EaseType.easeInExpo: return t <= 0f ? a : a + c * Mathf.Pow(2f, 10f * (t - 1f));
            case EaseType.easeOutExpo: return t >= 1f ? b : a + c * (1f - Mathf.Pow(2f, -10f * t));
            case EaseType.easeInOutExpo:
                if (t <= 0f) return a;
                if (t >= 1f) return b;
                return t < 0.5f ? a + c * 0.5f * Mathf.Pow(2f, 20f * t - 10f) : a + c * (1f - 0.5f * Mathf.Pow(2f, -20f * t + 10f));
            case EaseType.easeInCirc: return a - c * (Mathf.Sqrt(1f - t * t) - 1f);
            case EaseType.easeOutCirc: { float u = t - 1f; return a + c * Mathf.Sqrt(1f - u * u); }
            case EaseType.easeInOutCirc:
                return t < 0.5f ? a + c * 0.5f * (1f - Mathf.Sqrt(1f - 4f * t * t))
                                : a + c * 0.5f * (Mathf.Sqrt(1f - (2f * t - 2f) * (2f * t - 2f)) + 1f);
            case EaseType.spring:
            {
                float s = (Mathf.Sin(t * Mathf.PI * (0.2f + 2.5f * t * t * t)) * Mathf.Pow(1f - t, 2.2f) + t) * (1f + (1.2f * (1f - t)));
                return a + c * s;
            }
            case EaseType.easeInBounce: return a + c * (1f - Rebote(1f - t));
            case EaseType.easeOutBounce: return a + c * Rebote(t);
            case EaseType.easeInOutBounce: return t < 0.5f ? a + c * 0.5f * (1f - Rebote(1f - 2f * t)) : a + c * (0.5f * Rebote(2f * t - 1f) + 0.5f);
            case EaseType.easeInBack: { const float s = 1.70158f; return a + c * t * t * ((s + 1f) * t - s); }
            case EaseType.easeOutBack: { const float s = 1.70158f; float u = t - 1f; return a + c * (u * u * ((s + 1f) * u + s) + 1f); }
            case EaseType.easeInOutBack:
            {
                const float s = 1.70158f * 1.525f;
                if (t < 0.5f) { float u = 2f * t; return a + c * 0.5f * (u * u * ((s + 1f) * u - s)); }
                float v = 2f * t - 2f; return a + c * 0.5f * (v * v * ((s + 1f) * v + s) + 2f);
            }
            case EaseType.easeInElastic: return t <= 0f || t >= 1f ? a + c * t : a - c * Mathf.Pow(2f, 10f * (t - 1f)) * Mathf.Sin((t - 1.075f) * (2f * Mathf.PI) / 0.3f);
            case EaseType.easeOutElastic: return t <= 0f || t >= 1f ? a + c * t : a + c * (Mathf.Pow(2f, -10f * t) * Mathf.Sin((t - 0.075f) * (2f * Mathf.PI) / 0.3f) + 1f);
            case EaseType.easeInOutElastic:
                if (t <= 0f || t >= 1f) return a + c * t;
                return t < 0.5f
                    ? a - c * 0.5f * Mathf.Pow(2f, 20f * t - 10f) * Mathf.Sin((20f * t - 11.125f) * Mathf.PI / 4.5f)
                    : a + c * (Mathf.Pow(2f, -20f * t + 10f) * Mathf.Sin((20f * t - 11.125f) * Mathf.PI / 4.5f) * 0.5f + 1f);
            case EaseType.punch: return a + Punch(c, t);
            default: return a + c * t;
        }
    }

    private static float Rebote(float t)
    {
        if (t < 1f / 2.75f) return 7.5625f * t * t;
        if (t < 2f / 2.75f) { t -= 1.5f / 2.75f; return 7.5625f * t * t + 0.75f; }
        if (t < 2.5f / 2.75f) { t -= 2.25f / 2.75f; return 7.5625f * t * t + 0.9375f; }
        t -= 2.625f / 2.75f; return 7.5625f * t * t + 0.984375f;
    }
}
