using System;
using UnityEngine;
/// <summary>
/// NO SE DEBE COPIAR ESTE UTILS A OTRO PROYECTO. Tiene demasiada interacción entre I18N, Store... PARA OTROS PROYECTOS,
/// SE PUEDE QUITAR I18N y STORE Y PASARLE POR PARAMETRO. HE LIMPIADO ESTAS RELACIONES
/// </summary>
public class UtilidadesGUI
{
    static bool _inicializado = false;

    static void Inicializar()
    {
        _inicializado = true;
    }

    /// <summary>
    /// Calcula las coordenadas rectas a partir de unas coordenadas normalizadas (0 - 1)
    /// </summary>
    /// <param name="x">Coordenada X normalizada (-1 izq izq salida, 0 izq screen, 1 derecha screen)</param>
    /// <param name="y">Coordenada Y normalizada (0 arriba screen, 1 abajo screen)</param>
    /// <param name="w">Ancho normalizado</param>
    /// <param name="h">Alto normalizado</param>
    /// <returns></returns>
    public static Rect GetCoordenadasAbsolutas(float x, float y, float w, float h)
    {
        if (!_inicializado) Inicializar();
        return new Rect(x * UnityEngine.Screen.width, y * UnityEngine.Screen.height, w * UnityEngine.Screen.width, h * UnityEngine.Screen.height);
    }
    public static Rect GetCoordenadasAbsolutas(Rect coordenadas)
    {
        if (!_inicializado) Inicializar();
        return GetCoordenadasAbsolutas(coordenadas.x, coordenadas.y, coordenadas.width, coordenadas.height);
    }
    /// <summary>
    /// Obtiene el ancho en absoluto de un valor normalizado
    /// </summary>
    /// <param name="w">ancho normalizado</param>
    /// <returns></returns>
    public static float GetAnchoAbsoluto(float w)
    {
        return w * UnityEngine.Screen.width;
    }
    /// <summary>
    /// Obtiene el alto en absoluto de un valor normalizado
    /// </summary>
    /// <param name="h">alto normalizado</param>
    /// <returns></returns>
    public static float GetAltoAbsoluto(float h)
    {
        return h * UnityEngine.Screen.height;
    }
    /// <summary>
    /// Calcula el área más grande BXH tal que man
    /// </summary>
    /// <param name="limites">Area máxima</param>
    /// <param name="ratioAMantener">Proporción en la forma ANCHO/ALTO</param>
    /// <returns>El área más grande que respeta proporción y que cabe dentro de limites</returns>
    public static Rect CalcularAreaMaximaRatio(Rect limites, float ratioAMantener)
    {
        float alto = limites.height;
        float ancho = alto * ratioAMantener;
        if (ancho > limites.width)
        {
            ancho = limites.width;
            alto = ancho / ratioAMantener;
        }
        return new Rect(limites.x + limites.width / 2.0f - ancho / 2.0f, limites.y + limites.height / 2.0f - alto / 2.0f, ancho, alto);
    }

    /// <summary>
    /// Obtiene un rect con las coordenadas normalizadas
    /// </summary>
    /// <param name="coordenadas">coordenadas absolutas</param>
    /// <returns></returns>
    public static Rect GetCoordenadasNormalizadas(Rect coordenadas)
    {
        if (!_inicializado) Inicializar();
        return new Rect(coordenadas.x / UnityEngine.Screen.width, coordenadas.y / UnityEngine.Screen.height, coordenadas.width / UnityEngine.Screen.width, coordenadas.height / UnityEngine.Screen.height);
    }
    public static Vector2 GetCoordenadasNormalizadas(Vector2 coordenadas)
    {
        if (!_inicializado) Inicializar();
        return new Vector2(coordenadas.x / UnityEngine.Screen.width, coordenadas.y / UnityEngine.Screen.height);
    }

    /// <summary>
    /// Obtiene un Vector2 con delta (ingoro x)
    /// </summary>
    /// <param name="rect"></param>
    /// <returns></returns>
    public static UnityEngine.Vector2 GetDeltaPositionRect(UnityEngine.Rect rect)
    {
        if (UnityEngine.Input.touchCount > 0 && UnityEngine.Input.GetTouch(0).phase == TouchPhase.Moved)
        {
            UnityEngine.Touch touchZero = UnityEngine.Input.GetTouch(0);
            if (rect.Contains(touchZero.position))
            {
                return new Vector2(-touchZero.deltaPosition.x, touchZero.deltaPosition.y);
            }
        }
        return new Vector2(0, 0);
    }
    public static UnityEngine.Vector2 GetDeltaPositionRectInercia(UnityEngine.Rect rect, UnityEngine.Vector2 valorPrevio)
    {
        if (UnityEngine.Input.touchCount > 0)
        {
            UnityEngine.Touch touchZero = UnityEngine.Input.GetTouch(0);
            if (rect.Contains(touchZero.position))
            {
                if (UnityEngine.Input.GetTouch(0).phase == TouchPhase.Moved)
                {
                    return new Vector2(-touchZero.deltaPosition.x, touchZero.deltaPosition.y);
                }
                else
                {
                    return Vector2.Lerp(valorPrevio, new Vector2(), Time.deltaTime * 10);
                }
            }
        }
        return Vector2.Lerp(valorPrevio, new Vector2(), Time.deltaTime);
    }
    /// <summary>
    /// Alinea a la derecha
    /// </summary>
    /// <param name="cb"></param>
    public static void AlineaDerecha(UnityEngine.GUIStyle style, DibujaCallback cb)
    {
        UtilidadesGUI.AlineaHorizontal(style, null, null, cb);
    }

    /// <summary>
    /// Alinea a la izquierda
    /// </summary>
    /// <param name="cb"></param>
    public static void AlineaIzquierda(UnityEngine.GUIStyle style, DibujaCallback cb)
    {
        UtilidadesGUI.AlineaHorizontal(style, cb, null, null);
    }

    /// <summary>
    /// Alinea al centro
    /// </summary>
    /// <param name="cb"></param>
    public static void AlineaCentro(UnityEngine.GUIStyle style, DibujaCallback cb)
    {
        UtilidadesGUI.AlineaHorizontal(style, null, cb, null);
    }

    public static void AlineaArriba(UnityEngine.GUIStyle style, DibujaCallback cb)
    {
        UtilidadesGUI.AlineaVertical(style, cb, null, null);
    }

    public static void AlineaAbaj(UnityEngine.GUIStyle style, DibujaCallback cb)
    {
        UtilidadesGUI.AlineaVertical(style, null, null, cb);
    }

    /// <summary>
    /// Alinea al centro
    /// </summary>
    /// <param name="cb"></param>
    public static void AlineaCentroVertical(UnityEngine.GUIStyle style, DibujaCallback cb)
    {
        UtilidadesGUI.AlineaVertical(style, null, cb, null);
    }

    public static void AlineaHorizontal(UnityEngine.GUIStyle style, DibujaCallback izq, DibujaCallback centro, DibujaCallback der)
    {
        UnityEngine.GUILayout.BeginHorizontal(style);
        if (izq != null) izq();
        UnityEngine.GUILayout.FlexibleSpace();
        if (centro != null) centro();
        UnityEngine.GUILayout.FlexibleSpace();
        if (der != null) der();
        UnityEngine.GUILayout.EndHorizontal();
    }
    public static void AlineaVertical(UnityEngine.GUIStyle style, DibujaCallback arr, DibujaCallback centro, DibujaCallback abajo)
    {
        UnityEngine.GUILayout.BeginVertical(style);
        if (arr != null) arr();
        UnityEngine.GUILayout.FlexibleSpace();
        if (centro != null) centro();
        UnityEngine.GUILayout.FlexibleSpace();
        if (abajo != null) abajo();
        UnityEngine.GUILayout.EndVertical();
    }

    /// <summary>
    /// Obtiene el area a empujar dentro del layout (para GUILayouts)
    /// </summary>
    /// <param name="r"></param>
    /// <param name="w"></param>
    /// <param name="h"></param>
    /// <returns></returns>
    public static Rect GetLayoutRect(Rect r, float w, float h)
    {
        return GUILayoutUtility.GetRect(r.width * w, r.height * h);
    }

    /// <summary>
    /// Obtiene el área alineada dentro del rect obtenido por el layout
    /// </summary>
    /// <returns>The align rect.</returns>
    /// <param name="rect_base">El rect dentro del cual se realiza la alineación</param>
    /// <param name="w">proporcion relativa de la base </param>
    /// <param name="h">proporcion relativa de la base </param>
    /// <param name="anchor">Anchor.</param>
    public static Rect GetAlignedRect(Rect rect_base, float w, float h, TextAnchor anchor)
    {
        Rect inner = new Rect(0f, 0f, rect_base.width * (w), rect_base.height * (h));

        switch (anchor)
        {
            case TextAnchor.LowerCenter: //LowerCenter

                inner.y = rect_base.height - inner.height;
                inner.x = rect_base.width / 2.0f - inner.width / 2.0f;
                break;

            case TextAnchor.LowerLeft: //LowerLeft

                inner.y = rect_base.height - inner.height;
                inner.x = 0.0f;
                break;

            case TextAnchor.LowerRight: //LowerRight

                inner.y = rect_base.height - inner.height;
                inner.x = (rect_base.width) - inner.width;
                break;

            case TextAnchor.MiddleCenter: //Middle Center

                inner.y = rect_base.height / 2.0f - inner.height / 2.0f;
                inner.x = rect_base.width / 2.0f - inner.width / 2.0f;
                break;

            case TextAnchor.MiddleLeft:	//Middle left

                inner.y = rect_base.height / 2.0f - inner.height / 2.0f;
                inner.x = 0.0f;
                break;

            case TextAnchor.MiddleRight:	//Middle Right

                inner.y = rect_base.height / 2.0f - inner.height / 2.0f;
                inner.x = (rect_base.width) - inner.width;
                break;

            case TextAnchor.UpperCenter: //Upper Center

                inner.y = 0.0f;
                inner.x = rect_base.width / 2.0f - inner.width / 2.0f;
                break;

            case TextAnchor.UpperLeft: //Upper Left

                inner.y = 0.0f;
                inner.x = 0.0f;

                break;
            case TextAnchor.UpperRight: //Upper Right

                inner.y = 0.0f;
                inner.x = (rect_base.width) - inner.width;
                break;

            default:
                break;
        }

        inner.x += rect_base.x;
        inner.y += rect_base.y;

        return inner;
    }

    public static Rect GetInsideRect(Rect rect_base, Rect normalized, Rect offset)
    {
        Rect inner = new Rect();

        inner.width = (normalized.width) * rect_base.width + offset.width;
        inner.height = (normalized.height) * rect_base.height + offset.height;

        inner.x = normalized.x * rect_base.width + offset.x;
        inner.y = normalized.y * rect_base.height + offset.y;

        inner.x += rect_base.x;
        inner.y += rect_base.y;

        return inner;
    }

    public static Rect GetInsideRect(Rect rect_base, Rect normalized)
    {
        return GetInsideRect(rect_base, normalized, new Rect(0f, 0f, 0f, 0f));
    }

    /// <summary>
    /// Delegado para pintar GUI
    /// </summary>
    public delegate void DibujaCallback();
}
