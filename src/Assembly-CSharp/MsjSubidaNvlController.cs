/*
 * Shows the level-up message. Setup spawns a player-and-camera prefab at a fixed distant position,
 * passes its player and camera to the level-up effects and plays them. It then shows the shields
 * gained and a store-unlock label when the message carries them. Closing checks for an
 * interstitial ad, hides both panels, clears the effect references and destroys the spawned
 * prefab.
 */
using UnityEngine;

public class MsjSubidaNvlController : GUIPanelesFront
{

    public UIPanel panelSubida;
    public GameObject jugCamaraSubidaNvl;
    public EfectosSubidaNivel efectosSubida;
    public GameObject contenedorEscudos;
    public UILabel escudosText;
    public UILabel tiendaText;
    private GameObject camaraInst;

    protected override void ConfigurarWidgets(MensajeGUI mensaje)
    {
        // Each setup spawns a fresh copy, and camaraInst keeps the latest one, which OnCerrar
        // destroys.
        camaraInst = (GameObject)Instantiate(jugCamaraSubidaNvl, new Vector3(2000, 2000, 2000), Quaternion.identity);
        efectosSubida.Jugador = camaraInst.GetComponent<JugadorCamaraSubidaNvl>().jugador.gameObject;
        efectosSubida.CamaraJugador = camaraInst.GetComponent<JugadorCamaraSubidaNvl>().camara;
        panelSubida.gameObject.SetActive(true);
        efectosSubida.gameObject.SetActive(true);
        efectosSubida.Play();
        base.ConfigurarWidgets(mensaje);
        // The base setup runs first. A null message skips the reward lines, and shields show only
        // when above zero, so 5 becomes "+5".
        if (mensaje != null)
        {
            if (mensaje.EscudosGanados > 0)
            {
                escudosText.text = "+" + mensaje.EscudosGanados.ToString();
                contenedorEscudos.SetActive(true);
            }
            if (mensaje.DesbloqTienda != null && mensaje.DesbloqTienda.AvailableNew)
            {
                tiendaText.gameObject.SetActive(true);
            }
        }

    }
 
    public override void OnCerrar()
    {
        AdManager.CheckInterstitial("SubidaNivel");
        efectosSubida.gameObject.SetActive(false);
        panelSubida.gameObject.SetActive(false);
        // References are cleared before the prefab is destroyed, so the effects hold nothing that
        // is about to be removed.
        efectosSubida.Jugador = null;
        efectosSubida.CamaraJugador = null;
        Destroy(camaraInst);
        base.OnCerrar();
    }

    public void Configure(MensajeGUI mensaje)
    {
        ConfigurarWidgets(mensaje);
    }
}
