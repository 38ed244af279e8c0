using UnityEngine;

/// <summary>
/// Animación de cámara (o de cualquier objeto) por un camino de puntos: recorre los puntos en orden,
/// interpolando posición y rotación, en el tiempo indicado. Puede repetirse en bucle.
/// </summary>
public class PathAnimation : MonoBehaviour
{
    /// <summary>Puntos del camino, en orden.</summary>
    public Transform[] Puntos;

    /// <summary>Segundos que tarda en recorrer el camino entero.</summary>
    public float Duracion = 10f;

    /// <summary>Si se copia también la rotación de los puntos.</summary>
    public bool Rotar = true;

    float _tiempo;
    bool _reproduciendo;
    bool _bucle;

    /// <summary>
    /// Vuelve al principio del camino y deja el objeto en el primer punto.
    /// </summary>
    public void ResetPath()
    {
        _tiempo = 0f;
        Colocar(0f);
    }

    /// <summary>
    /// Arranca (reproducir = true) o para la animación. Con bucle vuelve a empezar al llegar al final.
    /// </summary>
    public void Play(bool reproducir, bool bucle)
    {
        _reproduciendo = reproducir;
        _bucle = bucle;
    }

    void Update()
    {
        if (!_reproduciendo || Puntos == null || Puntos.Length == 0)
        {
            return;
        }

        _tiempo += Time.deltaTime;
        float duracion = Mathf.Max(Duracion, 0.0001f);
        if (_tiempo >= duracion)
        {
            if (_bucle)
            {
                _tiempo = _tiempo % duracion;
            }
            else
            {
                _tiempo = duracion;
                _reproduciendo = false;
            }
        }
        Colocar(_tiempo / duracion);
    }

    /// <summary>
    /// Coloca el objeto en la fracción t (0..1) del camino, repartida por igual entre los tramos.
    /// </summary>
    void Colocar(float t)
    {
        if (Puntos == null || Puntos.Length == 0 || Puntos[0] == null)
        {
            return;
        }
        if (Puntos.Length == 1)
        {
            Aplicar(Puntos[0], Puntos[0], 0f);
            return;
        }

        int tramos = Puntos.Length - 1;
        float posicion = Mathf.Clamp01(t) * tramos;
        int tramo = Mathf.Min(Mathf.FloorToInt(posicion), tramos - 1);
        Transform desde = Puntos[tramo];
        Transform hasta = Puntos[tramo + 1];
        if (desde == null || hasta == null)
        {
            return;
        }
        Aplicar(desde, hasta, posicion - tramo);
    }

    void Aplicar(Transform desde, Transform hasta, float f)
    {
        transform.position = Vector3.Lerp(desde.position, hasta.position, f);
        if (Rotar)
        {
            transform.rotation = Quaternion.Slerp(desde.rotation, hasta.rotation, f);
        }
    }
}
