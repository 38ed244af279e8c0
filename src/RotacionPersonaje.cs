/*
 * Turns horizontal drags into a rotation input: OnDrag stores the negated x delta and Update
 * passes it to SetRotando once, then zeroes it. No input is sent while ControlesJugador is not
 * found.
 */
using UnityEngine;

public class RotacionPersonaje : MonoBehaviour
{
    public Camera CamaraJugador;
    public GameObject Jugador;

    private ControlesJugador _controles;

    private float _deltaSpin;

    public void ActualizarComponentes()
    {
        _controles = (ControlesJugador)Jugador.GetComponent(typeof(ControlesJugador));
    }

    void OnDrag(Vector2 delta)
    {
        _deltaSpin = -delta.x;
    }

    void Start()
    {
        this.ActualizarComponentes();
    }

    void Update()
    {
        if (this._controles != null)
        {
            this._controles.SetRotando(_deltaSpin);
            _deltaSpin = 0;
        }
    }
}
