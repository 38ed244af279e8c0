/*
 * Plays short flashes over the attack, defense, morale, technique and speed indicators. Activar
 * first hides all five, then shows each requested flash with a rotation and a scale tween whose
 * duration, start and end values are randomized around the inspector values. When the scale tween
 * finishes, it calls DesactivarObjeto, which hides that flash again. Start hides all of them.
 */
using UnityEngine;

public class ContenedorDestellos : MonoBehaviour 
{   
    
    public GameObject DestelloAtaque;
    public GameObject DestelloDefensa;
    public GameObject DestelloMoral;
    public GameObject DestelloTecnica;
    public GameObject DestelloVelocidad;
    public float Duration = 0.2f;
    public float DurationJitter = 0.1f;

    public float AlphaFrom;
    public float AlphaTo;
    public float AlphaJitter;

    public Vector3 ScaleFrom;
    public Vector3 ScaleTo;
    public Vector3 ScaleJitter;

    public Vector3 RotationFrom;
    public Vector3 RotationTo;
    public Vector3 RotationJitter;

    /// <summary>
    /// Uniform value within half the jitter on each side, e.g. 0.2 with jitter 0.1 gives a value in
    /// [0.15, 0.25].
    /// </summary>
    private float GetJittered(float value, float jitter)
    {
        return Random.Range(value - (jitter / 2), value + (jitter / 2));
    }

    private Vector3 GetJittered(Vector3 vec, Vector3 jitter)
    {
        return new Vector3(GetJittered(vec.x, jitter.x), GetJittered(vec.y, jitter.y), GetJittered(vec.z, jitter.z));
    }

    private void Start()
    {
        Desactivar();
    }

    private void ActivarDestello(GameObject destello)
    {
        NGUITools.SetActive(destello, true);

        // One duration is shared by both tweens so rotation and scale end together.
        float dur = GetJittered(Duration, DurationJitter);

        // seteo los tweens
        TweenRotationAlternative tr = destello.GetComponent<TweenRotationAlternative>();
        if (tr != null)
        {
            Vector3 from = GetJittered(RotationFrom, RotationJitter);
            Vector3 to = GetJittered(RotationTo, RotationJitter);

            // Only the z angle is kept and made positive, so the flash spins in the screen plane.
            tr.from = new Vector3(0, 0, Mathf.Abs(from.z));
            tr.to = new Vector3(0, 0, Mathf.Abs(to.z));
            
            tr.duration = dur;
            tr.Reset();
            tr.Play(true);
        }

        TweenScale ts = destello.GetComponent<TweenScale>();
        if (ts != null)
        {
            ts.from = GetJittered(ScaleFrom, ScaleJitter);
            ts.to = GetJittered(ScaleTo, ScaleJitter);

            ts.duration = dur;
            ts.Reset();

            // On finish, the scale tween sends DesactivarObjeto to this object, which hides the
            // flash; a flash without TweenScale stays visible until the next Desactivar.
            ts.eventReceiver = gameObject;
            ts.callWhenFinished = "DesactivarObjeto";
            ts.Play(true);
        }
    }

    /// <summary>
    /// Hides every flash before showing the requested ones, so a repeat call restarts them instead
    /// of stacking.
    /// </summary>
    public void Activar(bool ataque, bool defensa, bool moral, bool velocidad, bool tecnica)
    {
        Desactivar();
        
        if (ataque)
        {
            ActivarDestello(DestelloAtaque);
        }

        if (defensa)
        {
            ActivarDestello(DestelloDefensa);
        }

        if (moral)
        {
            ActivarDestello(DestelloMoral);
        }

        if (tecnica)
        {
            ActivarDestello(DestelloTecnica);
        }

        if (velocidad)
        {
            ActivarDestello(DestelloVelocidad);
        }
    }

    public void Desactivar()
    {
        NGUITools.SetActive(DestelloAtaque, false);
        NGUITools.SetActive(DestelloDefensa, false);
        NGUITools.SetActive(DestelloMoral, false);
        NGUITools.SetActive(DestelloVelocidad, false);
        NGUITools.SetActive(DestelloTecnica, false);
    }

    /// <summary>
    /// Receives the tween component that finished and hides its game object.
    /// </summary>
    public void DesactivarObjeto(Component obj)
    {
        NGUITools.SetActive(obj.gameObject, false);
    }
}
