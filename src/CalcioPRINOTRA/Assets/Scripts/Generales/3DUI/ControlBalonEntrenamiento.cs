/*
 * Moves a ball along its local Y axis with its own gravity, bounce and spin, stepped in
 * FixedUpdate instead of by the physics engine. The ball rests until Tocar places it above a bone,
 * turns gravity on and adds an impulse. FixedUpdate then integrates speed and height, holds the
 * ball at AlturaMinima and reflects its speed on each landing. The first landing after a touch
 * from rest sends MensajeContacto to ObjetoContacto.
 */
using System;
using UnityEngine;
public class ControlBalonEntrenamiento:MonoBehaviour
{

    /// <summary>
    /// Script basado en un controlador para Kinematic Rigid Body con gravedad y rebotes.
    /// </summary>
    public float VelocidadInicial;
    public float AlturaMinima = 0.101f;
    public float Gravedad = -10f;
    public float MaxVelocidad = 50f;
    public float MinVelocidad = -50f;
    /// <summary>
    /// Share of speed kept on each bounce: with 0.8, a ball that hits the floor at -10 leaves at 8.
    /// </summary>
    public float Restitucion = 0.8f;
    /// <summary>
    /// Fraction of spin lost per second: with 0.5 and a fixed step of 0.02, vrot is multiplied by
    /// 0.99 each step.
    /// </summary>
    public float DampingRotacion = 0.5f;
    public float VelocidadAngularMax = 90f; //dps
    public float EpsilonParo = 0.01f;
    public GameObject ObjetoContacto; //SendMessage al tocarse el suelo
    public string MensajeContacto;
    private Transform _mTrans;

    private Vector3 vrot  = Vector3.zero;
    private float velocidad;
    /// <summary>
    /// Stays 0 until the first Tocar, so the ball does not fall before it is touched.
    /// </summary>
    private float gravedad;
    private float deltay;
    private bool contactoSuelo;

    void Start()
    {
        _mTrans = transform;
        velocidad = 0f;
        gravedad = 0f;
        contactoSuelo = true;
    }

    /// <summary>
    /// True only when contact is set and the last step moved the ball by exactly zero.
    /// </summary>
    public bool EnSuelo
    {
        get
        {
            return contactoSuelo && Mathf.Abs(deltay) <= 0;
        }
    }

    void FixedUpdate()
    {
        //aplicar gravedad
        velocidad += gravedad * Time.fixedDeltaTime;
        velocidad = Mathf.Clamp(velocidad, MinVelocidad, MaxVelocidad);
        //damping
        vrot = vrot*(1-DampingRotacion * Time.fixedDeltaTime);
        
        Vector3 tp = _mTrans.localPosition;
        float yo = tp.y;
        tp.y += velocidad * Time.fixedDeltaTime;
        _mTrans.Rotate(vrot * Time.fixedDeltaTime);
        // A landing counts only when the ball is below the floor and moving down, so a ball
        // already rising is not reflected again.
        if (tp.y < AlturaMinima && velocidad < 0f)
        {
            if (!contactoSuelo)
            {
                if (ObjetoContacto != null && !string.IsNullOrEmpty(MensajeContacto))
                {
                    ObjetoContacto.SendMessage(MensajeContacto, SendMessageOptions.DontRequireReceiver);
                }
                contactoSuelo = true;  
            }

            tp.y = AlturaMinima;
            velocidad = -velocidad * Restitucion;


        }

        deltay = Mathf.Abs(tp.y - yo);
        _mTrans.localPosition = tp;
    }

    public void Tocar(float Impulso, Transform bone)
    {
        if (bone != null)
        {
            Vector3 v = _mTrans.position;
            v.y = bone.position.y + AlturaMinima;
            _mTrans.position = v;
        }
        else
        {
			UnityEngine.Debug.Log("No bone !");
        }
        // Contact is cleared only from rest. If the ball is touched while still bouncing, the flag
        // stays set and the next landing sends no message.
        if (EnSuelo)
        {
            contactoSuelo = false;
        }
        gravedad = Gravedad;
        if (velocidad < 0f)
        {
            velocidad = -velocidad * Restitucion;
                
        }
        vrot = UnityEngine.Random.insideUnitSphere * VelocidadAngularMax;
        velocidad += Impulso;

    }
}
