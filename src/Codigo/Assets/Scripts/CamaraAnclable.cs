using UnityEngine;

/// <summary>
/// Cámara que se va al punto de anclaje indicado (Target) y lo sigue, con un suavizado.
/// Sin Target no hace nada.
/// </summary>
public class CamaraAnclable : MonoBehaviour
{
    /// <summary>Punto al que se ancla la cámara.</summary>
    public Transform Target;

    /// <summary>Velocidad de acercamiento al ancla (0 = salta directamente).</summary>
    public float Suavizado = 5f;

    void LateUpdate()
    {
        if (Target == null)
        {
            return;
        }
        if (Suavizado <= 0f)
        {
            transform.position = Target.position;
            transform.rotation = Target.rotation;
            return;
        }
        float f = Mathf.Clamp01(Suavizado * Time.deltaTime);
        transform.position = Vector3.Lerp(transform.position, Target.position, f);
        transform.rotation = Quaternion.Slerp(transform.rotation, Target.rotation, f);
    }
}
