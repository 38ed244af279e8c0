/*
 * Shows a special-offer badge with a live countdown. The Refresh coroutine first waits until
 * player data and its resources exist. It then reads the offer type and end timestamp once per
 * second, picks the icon and writes the time left as hours:minutes:seconds. If the type is not 1
 * or 2, or the time has run out, it turns off its own GameObject and stops. A click queues the
 * store message that matches the type read last. Reset restarts the coroutine by name.
 */
using System;
using System.Collections;
using UnityEngine;

public class EfectosOfertaEspecial : MonoBehaviour
{
    public Texture2D TexturaEscudos;
    public Texture2D TexturaDineros;
    public UITexture Icono;
    public UILabel LabelTiempo;

    /// <summary>
    /// Stays 0 until Refresh completes its first pass, and clicks do nothing while it is 0.
    /// </summary>
    private int _tipoOferta = 0;

    private void Start() {
        Reset();
    }

    public void Reset() {
        // Stopping a coroutine by string only affects coroutines that were started by string, so
        // both calls use the name.
        StopCoroutine("Refresh");
        StartCoroutine("Refresh");
    }

    private void OnClick() {
        switch (_tipoOferta) {
            case 1:
                ColaMensajes.EncolarMensajeTiendaEscudos();
                break;
            case 2:
                ColaMensajes.EncolarMensajeTiendaDinero();
                break;
        }
    }

    private IEnumerator Refresh() {

        while (!DatosJugador.ExisteInstancia) {
            yield return new WaitForEndOfFrame();
        }
        while (DatosJugador.Jugador == null) {
            yield return new WaitForEndOfFrame();
        }

        while (DatosJugador.Jugador.recursos == null) {
            yield return new WaitForEndOfFrame();
        }
        while (true) {
            _tipoOferta = DatosJugador.Jugador.recursos.tipoofertatienda;
            switch (_tipoOferta) {
                case 1:
                    Icono.mainTexture = TexturaEscudos;
                    break;
                case 2:
                    Icono.mainTexture = TexturaDineros;
                    break;
                default:
                    NGUITools.SetActive(gameObject, false);
                    yield break;
            }

            // ofertaespecial holds seconds since the Unix epoch. For example, 3600 becomes
            // 1970-01-01 01:00, which is compared against UTC now.
            DateTime tiempo_final_unix = new DateTime(1970, 1, 1, 0, 0, 0);
            tiempo_final_unix += new TimeSpan(0, 0, (int)DatosJugador.Jugador.recursos.ofertaespecial);
            DateTime tiempo_ahora = DateTime.UtcNow;

            TimeSpan intervalo = tiempo_final_unix - tiempo_ahora;

            if (intervalo.TotalSeconds > 0) {
                // Hours does not include whole days, so days times 24 are added back. For example,
                // 1 day 2 h 3 m 4 s is shown as "26:03:04".
                LabelTiempo.text = string.Format("{0:D2}:{1:D2}:{2:D2}", ((intervalo.Hours + (intervalo.Days * 24))), intervalo.Minutes, intervalo.Seconds);
            }
            else {
                NGUITools.SetActive(gameObject, false);
                yield break;
            }

            yield return new WaitForSeconds(1f);
        }
    }
}
