/*
 * Controls the lobby player model. It spins the model around the vertical axis and eases the
 * camera toward one of several named anchors. Start builds a dictionary from the inspector list,
 * and adding a duplicate part throws. CambiarZoom does nothing until that dictionary exists.
 * Update skips both motions while _lock is set. CambiarZoomYFijar sets the lock and CambiarZoom
 * clears it. The extension methods convert between camera positions and inventory slots by their
 * numeric value.
 */
using System.Collections.Generic;
using UnityEngine;

public class ControlesJugador : MonoBehaviour {
    public Camera CamaraJugador;
    
    private bool _lock;

    public List<AnclaCamaraJugador> ListadoAnclas;
    public Dictionary<EPosicionesCamaraJugador, AnclaCamaraJugador> DiccionarioAnclas;

    private float _baseRotacion = 20;
    private float _deltaZoom = 5;
    private float _deltaRotacion;

    private Transform _objetivoCamara;
    private Transform _origenCamara;

    private void Start() {
        DiccionarioAnclas = new Dictionary<EPosicionesCamaraJugador, AnclaCamaraJugador>();
        foreach (var item in ListadoAnclas) {
            DiccionarioAnclas.Add(item.ParteAnclada, item);
        }
        if (CamaraJugador != null) {
            _origenCamara = CamaraJugador.transform;
            _objetivoCamara = DiccionarioAnclas[EPosicionesCamaraJugador.General].Ancla;
        }
    }

    private void Update() {
        if (!_lock)
        {
            if (_deltaRotacion != 0) {
                // Degrees per second equal _deltaRotacion × 20, so a value of 1 turns the model
                // 20° per second.
                gameObject.transform.Rotate(Vector3.up, Time.deltaTime * _deltaRotacion * _baseRotacion);
            }

            if (CamaraJugador != null) {
                // The origin is the camera's own transform, so each frame covers a fraction
                // deltaTime × 5 of the remaining distance. At 60 fps that is about 8% per frame,
                // which gives an exponential ease-in.
                CamaraJugador.transform.position = Vector3.Lerp(_origenCamara.position, _objetivoCamara.position, Time.deltaTime * _deltaZoom);
                CamaraJugador.transform.rotation = Quaternion.Lerp(_origenCamara.rotation, _objetivoCamara.rotation, Time.deltaTime * _deltaZoom);
            }
        }

    }

    /// <summary>
    /// Stops any spin and sets an absolute yaw.
    /// </summary>
    public void SetRotacion(float rot) {
        _deltaRotacion = 0;
        gameObject.transform.rotation = Quaternion.Euler(0, rot, 0);
    }

    public void SetRotando(float deltaRotacion) {
        _deltaRotacion = deltaRotacion;
    }

    public void CambiarZoom(EPosicionesCamaraJugador parte, bool fijar)
    {
        if (DiccionarioAnclas != null)
        {
            // Uses the camera's own transform as the origin, which makes Update ease toward the
            // new anchor.
            _origenCamara = CamaraJugador.transform;
            _objetivoCamara = DiccionarioAnclas[parte].Ancla;
            if (fijar) {
                CamaraJugador.transform.position = _objetivoCamara.position;
                CamaraJugador.transform.rotation = _objetivoCamara.rotation;
            }
            _lock = false;
        }
    }

    public void CambiarZoomYFijar(EPosicionesCamaraJugador parte)
    {
        // Origin and target are both the anchor, and the lock stops Update from moving the camera
        // or spinning the model.
        _origenCamara = _objetivoCamara = DiccionarioAnclas[parte].Ancla;
        CamaraJugador.transform.position = _objetivoCamara.position;
        CamaraJugador.transform.rotation = _objetivoCamara.rotation;
        _lock = true;
    }
}

public static class EPosicionesCamaraJugadorExtensions
{
    public static EInventarioSlot ToSlot(this EPosicionesCamaraJugador posicion)
    {
        // A plain cast, so it relies on both enums sharing the same underlying values.
        return (EInventarioSlot)posicion;
    }

    public static EPosicionesCamaraJugador ToPosicionCamara(this EInventarioSlot slot)
    {
        return (EPosicionesCamaraJugador)slot;
    }
}

[System.Serializable]
public class AnclaCamaraJugador
{
    public EPosicionesCamaraJugador ParteAnclada;
    public Transform Ancla;
}
