using UnityEngine;

/// <summary>
/// Movimiento de un jugador de baja calidad (ultralow) del campo del World Cup: cada jugador guarda
/// su sitio en la formación y se desplaza hacia el objetivo que le da FieldRandomPlayers más ese sitio.
/// La animación (parado/andar/correr) la pone UltralowAnimationController según la velocidad.
/// </summary>
public class UltralowMovementController : MonoBehaviour
{
    /// <summary>Velocidad máxima en unidades por segundo.</summary>
    public float Velocidad = 2f;

    /// <summary>Cuánto sigue el jugador al objetivo común (0 = se queda en su sitio, 1 = lo sigue entero).</summary>
    public float Influencia = 0.5f;

    Vector3 _posicionFormacion;
    Vector3 _destino;
    bool _iniciado;

    void Awake()
    {
        Iniciar();
    }

    void Iniciar()
    {
        if (!_iniciado)
        {
            _posicionFormacion = transform.position;
            _destino = _posicionFormacion;
            _iniciado = true;
        }
    }

    /// <summary>
    /// Nuevo objetivo común del equipo: el jugador irá a su sitio desplazado hacia él.
    /// </summary>
    public void AssignGoal(Vector3 objetivo)
    {
        Iniciar();
        Vector3 destino = _posicionFormacion + (objetivo - _posicionFormacion) * Influencia;
        destino.y = _posicionFormacion.y;
        _destino = destino;
    }

    /// <summary>
    /// Avanza el movimiento dt segundos (lo llama FieldRandomPlayers cada frame).
    /// </summary>
    public void PlayerUpdate(float dt)
    {
        Iniciar();
        Vector3 actual = transform.position;
        Vector3 nueva = Vector3.MoveTowards(actual, _destino, Velocidad * dt);
        Vector3 direccion = nueva - actual;
        direccion.y = 0f;
        if (direccion.sqrMagnitude > 0.000001f)
        {
            transform.rotation = Quaternion.LookRotation(direccion);
        }
        transform.position = nueva;
    }
}
