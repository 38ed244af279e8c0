using UnityEngine;

public class MapaScroll : MonoBehaviour {

	public GUICarrera Controller;
    public Camera CamaraMapa;
    public GameObject NodoPosicionamiento;


    /// <summary>
    /// Marca si se ha scrolleado del nodo
    /// </summary>
    private bool scrolleado = false;
	
    /// <summary>
    /// Marca el acumulado de scroll
    /// </summary>
    private Vector2 _scroll = Vector2.zero;
    
    // Referencia al delta
    private Vector2 _deltaScroll = Vector2.zero;
    
    #region EventosUnity
    void OnDrag(Vector2 delta)
    {                    
		// Only the latest delta is kept; Update consumes it once per frame and clears it.
		_deltaScroll = delta;
    }    
    
    // Update is called once per frame
    void Update()
    {
        // Suavizamos la velocidad del scroll para tener todavia mas arefu
        if (_deltaScroll != Vector2.zero)
        {
            // Solo consideramos el scroll cuando este nos permita scrollear !
            scrolleado = true;
			_scroll = _deltaScroll;
        }
        else 
        {
            if (Input.touchCount > 0 || Input.GetMouseButtonDown(0))
            {
                // With no drag this frame, any touch or new mouse press stops the scroll at once.
                _scroll = Vector2.zero; 
            }
            else
            {
                // Here _deltaScroll is zero, so scroll decays by a factor of 1 - deltaTime*3 per
                // frame; at 60 fps about 95% remains each frame.
                _scroll = Vector2.Lerp(_scroll, _deltaScroll, Time.deltaTime * 3);
            }
            
        }

		Controller.OnDrag(_scroll);
		// Reseteamos las variables de scroll
        _deltaScroll = Vector2.zero;
        
    }
    
    /// <summary>
    /// Tratamos el evento de el boton apretado, cuando se deja apretado sin movimiento alguno durante un tiempo           
    /// </summary>    
    void OnPress(bool isPressed)
    {
        if (isPressed)
        {
            // Si se pulsa desactivamos el scroll, no se ha elegido todavia
            scrolleado = false;
        }
        else
        {
            // A release with no drag since the press counts as a tap.
            if (!scrolleado)
            {            
				Controller.MinimizarCiudad();
            }
        }
    }    
    #endregion
}
